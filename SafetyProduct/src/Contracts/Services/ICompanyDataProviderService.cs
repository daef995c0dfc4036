/*
 * Declares remote reads of company data: all facilities, plus checkbox option lists for involved
 * working situations and contributions, each wrapped in a response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.DomainModels.General;

namespace SafetyProduct.Contracts.Services
{
    public interface ICompanyDataProviderService
    {
        Task<IResponseData<List<FacilityModel>>> GetAllFacilitiesAsync();
        Task<IResponseData<List<InfinityCheckboxModel>>> GetInvolvedWorkingSituationOptionsAsync();
        Task<IResponseData<List<InfinityCheckboxModel>>> GetContributionOptionsAsync();
    }
}
