using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Models;
using SafetyProduct.Models.RemoteModels;

namespace SafetyProduct.Data.Remote.Services.DataProviders
{
    /// <summary>
    /// Fetches legacy company data through the Fendenex client. The facility, location and legacy
    /// employee lists are sorted by name before they are returned.
    /// </summary>
    public class LegacyCompanyProviderService : BaseHttpService<FendenexClientLocator>, ILegacyCompanyProviderService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LegacyCompanyProviderService" /> class.
        /// </summary>
        /// <param name="clientLocator">The client locator.</param>
        public LegacyCompanyProviderService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        #region Legacy Company providers

        /// <summary>
        /// Gets the company configuration asynchronous.
        /// </summary>
        /// <returns>GetCompanyConfiguration response.</returns>
        public async Task<IResponseData<UserRolesModel>> GetCompanyConfigurationAsync()
        {
            return await GetAsync<UserRolesModel>(HttpMethods.GetCompanyConfiguration);
        }

        /// <summary>
        /// Gets the employees list asynchronous.
        /// </summary>
        /// <returns>GetEmployees response.</returns>
        public Task<IResponseData<List<EmployeeModelRmt>>> GetEmployeesListAsync()
        {
            // This returns GetAsync's task without awaiting it. It calls the same endpoint as
            // GetLegacyEmployeesAsync but maps the result to EmployeeModelRmt and leaves it
            // unsorted.
            return GetAsync<List<EmployeeModelRmt>>(HttpMethods.GetEmployees);
        }
        
        /// <summary>
        /// Gets the legacy facilities asynchronous.
        /// </summary>
        /// <returns>GetFacilities response.</returns>
        public async Task<IResponseData<List<FacilityResponse>>> GetLegacyFacilitiesAsync()
        {
            var facilities = await GetAsync<List<FacilityResponse>>(HttpMethods.GetFacilities);

            // The response object itself is dereferenced, so GetAsync must return one even on
            // failure. Only Data may be null.
            if (facilities.Data != null)
            {
                // OrderBy is stable and uses the default culture-sensitive string comparer. Null
                // names sort first, and equal names keep server order.
                facilities.Data = facilities.Data.OrderBy(e => e.FacilityName).ToList();
            }

            return facilities;
        }

        /// <summary>
        /// Gets the legacy Locations asynchronous.
        /// </summary>
        /// <returns>GetLocations response.</returns>
        public async Task<IResponseData<List<LocationResponse>>> GetLegacyLocationsAsync()
        {
            var locations = await GetAsync<List<LocationResponse>>(HttpMethods.GetLocations);

            if (locations.Data != null)
            {
                locations.Data = locations.Data.OrderBy(e => e.Name).ToList();
            }

            return locations;
        }

        /// <summary>
        /// Gets the legacy employees asynchronous.
        /// </summary>
        /// <returns>GetEmployees response.</returns>
        public async Task<IResponseData<List<EmployeeResponse>>> GetLegacyEmployeesAsync()
        {
            var employees = await GetAsync<List<EmployeeResponse>>(HttpMethods.GetEmployees);

            if (employees.Data != null)
            {
                employees.Data = employees.Data.OrderBy(e => e.FullName).ToList();
            }

            return employees;
        }

        #endregion
    }
}
