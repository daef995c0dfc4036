/*
 * Carries the outcome of a company data load and any failed response.
 */
using SafetyProduct.Data.WebServices;

namespace SafetyProduct.Data.Remote.Services.GetAllDataService
{
    public class ResponseResult
    {
        public bool IsSucces { get; set; }

        public IResponse FailedResponse { get; set; }
    }
}
