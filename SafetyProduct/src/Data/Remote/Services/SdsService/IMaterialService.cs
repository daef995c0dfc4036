/*
 * Contract for material data: searching with an SDSSearchModel, listing facility filters, and
 * loading one SDSDocument by material id, each wrapped in a response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Models.SDS;

namespace SafetyProduct.Data.Remote.Services.SdsService
{
    public interface IMaterialService
    {
        Task<IResponseData<SDSResponseModel>> GetSdsAsync(SDSSearchModel sDSSearchModel);
        Task<IResponseData<List<SdsFacilityFilterModel>>> GetSDSFacilitiesAsync();
        Task<IResponseData<SDSDocument>> GetPDFStreamAsync(int materailId);
    }
}
