/*
 * Loads and saves facility records through the inherited base repository on the main local
 * database connection. Reads fetch FacilityModelDb rows and convert each one to a FacilityModel
 * with GeneralModelMapper. Saves convert the other way and pass the whole sequence to
 * ResetTableAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;

using SafetyProduct.Contracts.Repositories;
using SafetyProduct.Data;
using SafetyProduct.Data.Repositories.ConnectionLocators;
using SafetyProduct.Models.DomainModels.General;
using SafetyProduct.Data.Mappers;
using SafetyProduct.Models.DbModels.General;

namespace SafetyProduct.Data.Local.Repositories.General
{
    public class CompanyDataRepository : BaseRepository<MainRepositoryConnectionLocator>, ICompanyDataRepository
    {
        public CompanyDataRepository(MainRepositoryConnectionLocator locator) : base(locator) { }

        /// <summary>
        /// Returns all facilities stored in the local database
        /// </summary>
        public async Task<IDbResponseData<List<FacilityModel>>> GetAllFacilitiesAsync()
        {
            var response = await GetAll<FacilityModelDb>();
            // response.Data is mapped before MapResponseDataToDomain is called, so it must be
            // non-null here; the mapped list is then passed along with the original response.
            return MapResponseDataToDomain<List<FacilityModel>, List<FacilityModelDb>>(
                response,
                response.Data.Select(f => GeneralModelMapper.ToDomain(f)).ToList()
            );
        }

        public Task<IDbResponse> SaveFacilitiesAsync(IEnumerable<FacilityModel> models)
        {
            // The Select is deferred, so each model is converted only when ResetTableAsync
            // enumerates the sequence.
            return ResetTableAsync(
                models.Select(f => GeneralModelMapper.ToDatabase(f))
            );
        }
    }
}
