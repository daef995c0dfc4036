/*
 * Submits a new SDS request to the API, serializing the request model as JSON. It returns the
 * server's nullable boolean response, or null if the call throws.
 */
using SafetyProduct.Data.Remote.Services.ClientLocators;
using System;
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices;
using System.Net.Http;
using SafetyProduct.Models.SDS;

namespace SafetyProduct.Data.Remote.Services.SdsService
{
	public class NewSdsService : BaseHttpService<FendenexClientLocator>, INewSdsService
	{
        public NewSdsService(FendenexClientLocator clientLocator) : base(clientLocator)
        {

        }

        public async Task<IResponseData<bool?>> PostNewSDSAsync(SDSRequestModel sDSRequestModel)
        {
            IResponseData<bool?> resp = null;
            try
            {
                resp = await PostAsync<bool?>(HttpMethods.NewSdsRequest, null, new JsonContent(sDSRequestModel));
            }
            catch (Exception ex)
            {

            }
            return resp;
        }
    }
}
