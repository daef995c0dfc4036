/*
 * Declares local storage of facilities: reading all of them with a status, and saving a set of
 * them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Models.DomainModels.General;

namespace SafetyProduct.Contracts.Repositories
{
    public interface ICompanyDataRepository
    {
        Task<IDbResponseData<List<FacilityModel>>> GetAllFacilitiesAsync();
        Task<IDbResponse> SaveFacilitiesAsync(IEnumerable<FacilityModel> models);
    }
}
