/*
 * Sends a password change request to the remote service and returns its response. The view model
 * is serialized into a JSON body and posted to the ChangePassword method through the base class's
 * PostAsync.
 */
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.UserSettings;
using System;
using System.Threading.Tasks;

namespace SafetyProduct.Contracts.Services
{
    public class ChangePasswordService : BaseHttpService<FendenexClientLocator>, IChangePasswordService
    {
        public ChangePasswordService(FendenexClientLocator clientLocator) : base(clientLocator) { }

        public async Task<IResponseData<int?>> ChangePasswordAsync(ChangePasswordViewModel passwordModel)
        {
            // This stays null if the post throws, so callers get null instead of an exception and
            // must check for it.
            IResponseData<int?> resp = null;

            try
            {
                resp = await PostAsync<int?>(HttpMethods.ChangePassword, content: new JsonContent(passwordModel));
            }
            catch (Exception)
            {
            }

            return resp;
        }
    }
}
