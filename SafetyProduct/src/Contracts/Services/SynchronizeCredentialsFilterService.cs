/*
 * Reads, saves and resets the user's credential filter settings on the server through the base
 * HTTP service. Save sends the model as a JSON body, reset posts with no body, and both report
 * success as a bool; get returns the model or null. An exception during any of these calls yields
 * false or null instead of propagating.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.Credentials;

namespace SafetyProduct.Contracts.Services
{
    public class SynchronizeCredentialsFilterService: BaseHttpService<FendenexClientLocator>, ISynchronizeCredentialsFilterService
    {
        public SynchronizeCredentialsFilterService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        public async Task<bool> SaveCredentilasFilter(CredentialFilterModel credentialFilter)
        {
            IResponseData<object> resp = null;

            try
            {
                resp = await PostAsync<object>("saveCredentialFilter", null, new JsonContent(credentialFilter));
            }
            catch (Exception exc)
            {
            }

            // False both when the request throws and when the server answers with IsSuccess false.
            return resp != null && resp.IsSuccess;
        }

        public async Task<bool> ResetCredentilasFilter()
        {
            IResponseData<object> resp = null;

            try
            {
                resp = await PostAsync<object>("resetCredentialFilter", null);
            }
            catch (Exception exc)
            {
            }

            return resp != null && resp.IsSuccess;
        }

        public async Task<CredentialFilterModel> GetCredentialsFilter()
        {
            IResponseData<CredentialFilterModel> resp = null;

            try
            {
                resp = await GetAsync<CredentialFilterModel>($"getCredentialFilterSettings");
            }
            catch (Exception exc)
            {
            }
            return resp?.Data;
        }
    }
}
