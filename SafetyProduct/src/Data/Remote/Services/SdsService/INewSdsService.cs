/*
 * Contract that posts an SDSRequestModel and returns a nullable bool response.
 */
using System.Threading.Tasks;
using SafetyProduct.Models.SDS;

namespace SafetyProduct.Data.Remote.Services.SdsService
{
    public interface INewSdsService
    {
        Task<IResponseData<bool?>> PostNewSDSAsync(SDSRequestModel sDSRequestModel);
    }
}
