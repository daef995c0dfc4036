/*
 * Refreshes the shared ReportData singleton and the settings store from remote services. Answer
 * types, units and asset categories follow one pattern: on success with data they are sorted by
 * name, published to ReportData and written over a local DataAccess table; otherwise the cached
 * table is loaded instead. Lists from the static WebServices calls replace ReportData values only
 * when non-empty, so older values survive a failed or empty call. GetCompanySettingsAsync loads
 * user info first. GetFillDataForPickersAsync chains contractors, facilities, locations, asset
 * categories, assets and incident units when a token is set, then loads employees in any case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Remote.Services.CompanySettings;
using SafetyProduct.Data.Remote.Services.GetAllDataService;
using SafetyProduct.Data.Remote.Services.User;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Remote.Services.SyncDataService;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Enums;
using SafetyProduct.Legacy.Data.Model;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Models.DomainModels.Audit;
using SafetyProduct.Models.DomainModels.Observations;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Helpers
{
    public class CompanyDataService : ICompanyDataService
    {
        private readonly ICompanyService _companyService;
        private readonly ICompanyDataForPickersService _pickerApiService;
        private readonly ISettingsManager _settings;
        private readonly IUserSettingsService _userService;
        private readonly ISyncDataService _syncDataService;

        public CompanyDataService(ICompanyService companyService,
                                  ICompanyDataForPickersService pickerApiService,
                                  ISettingsManager settings,
                                  IUserSettingsService userService,
                                  ISyncDataService syncDataService)
        {
            _companyService = companyService;
            _pickerApiService = pickerApiService;
            _settings = settings;
            _userService = userService;
            _syncDataService = syncDataService;
        }

        /// <summary>
        /// User info and company flags are loaded before answer types and units, and any logout
        /// triggered inside GetUserInfoAsync is awaited before these requests start.
        /// </summary>
        public async Task GetCompanySettingsAsync()
        {
            await GetUserInfoAsync();

            var answerTypesResponce = await _pickerApiService.GetGetAnswerTypesAsync();

            // The pattern needs both success and non-null Data; a success flag with null Data
            // falls to the cache branch.
            if (answerTypesResponce is {IsSuccess: true, Data: { }})
            {
                var typesList = answerTypesResponce.Data.OrderBy(i => i.Name).ToList();
                ReportData.SharedInstance.AnswerTypesList = typesList;

                // The table is cleared before the insert so it holds exactly the latest sorted
                // list, not a merge with older rows.
                DataAccess.Instance.DeleteTable<AnswerTypeModel>();
                DataAccess.Instance.InsertItems(typesList);
            }
            else
            {
                ReportData.SharedInstance.AnswerTypesList = DataAccess.Instance.GetItems<AnswerTypeModel>();
            }

            var unitsResponce = await _pickerApiService.GetAllUnitsAsync();

            if (unitsResponce is {IsSuccess: true, Data: { }})
            {
                var unitsList = unitsResponce.Data.OrderBy(i => i.Name).ToList();
                ReportData.SharedInstance.UnitsList = unitsList;

                DataAccess.Instance.DeleteTable<UnitsResponse>();
                DataAccess.Instance.InsertItems(unitsList);
            }
            else
            {
                ReportData.SharedInstance.UnitsList = DataAccess.Instance.GetItems<UnitsResponse>();
            }
        }

        /// <summary>
        /// The server is asked only with a network connection. Both branches end by copying the two
        /// flags from _settings into ReportData, so a failed or skipped request leaves the values
        /// stored by an earlier successful run.
        /// </summary>
        private async Task GetUserInfoAsync()
        {
            if (WebServices.HasNetworkConnection())
            {
                var result = await _companyService.GetCompanySettingsAsync();

                if (result is {IsSuccess: true, Data: { }})
                {
                    ReportData.SharedInstance.IsUserIDsEnabled = result.Data.EmployeeCombinedName;
                    ReportData.SharedInstance.IsContractorReportingEnabled = result.Data.ContractorReporting;

                    _settings.IssUserIDsEnabled = result.Data.EmployeeCombinedName;
                    _settings.IsContractorReportingEnabled = result.Data.ContractorReporting;
                    _settings.CompanyName = result.Data.CompanyName;
                    _settings.BusinessName = result.Data.BusinessName;
                    _settings.BusinessUnitId = result.Data.BusinessUnitId;
                    _settings.UsersFacilityId = result.Data.FacilityId;
                    _settings.IsMySubmittedReportsEnabled = result.Data.IsMySubmittedReportsEnabled;
                    _settings.IsSummaryEnabled = result.Data.IsSummaryEnabled;
                    _settings.CustomLogoUrl = result.Data.CustomLogoUrl;


                    // A disabled company logs the user out, after the new settings have already
                    // been saved.
                    if (result.Data.IsDisabled)
                    {
                        await ((App)Application.Current).LogoutAsync(true);
                    }
                }

                ReportData.SharedInstance.IsUserIDsEnabled = _settings.IssUserIDsEnabled;
                ReportData.SharedInstance.IsContractorReportingEnabled = _settings.IsContractorReportingEnabled;
            }
            else
            {
                ReportData.SharedInstance.IsUserIDsEnabled = _settings.IssUserIDsEnabled;
                ReportData.SharedInstance.IsContractorReportingEnabled = _settings.IsContractorReportingEnabled;
            }
        }

        public async Task GetObservationTagsAsync()
        {
            // Without a token nothing is requested and the tag collection keeps its list; with
            // one, whatever the call returns is stored without any check.
            if (!string.IsNullOrEmpty(WebServices.TokenString))
            {
                var tagsCollection = TagsSingletone.GetInstance();
                var tagsModel = await WebServices.GetCompanyObservationTagsAsync();

                tagsCollection.TagsModelsList = tagsModel;
            }
        }

        /// <summary>
        /// Returns an empty string when the account is active and unrestricted, when no response
        /// came back, or for any other code; otherwise it returns a localized message. Active and
        /// restricted gives the restricted text, and inactive gives the deactivated text whatever
        /// the restriction flag. No data with code NoDataFound gives the create-account alert.
        /// </summary>
        public async Task<string> GetUserStatusAsync()
        {
            IResponseData<UserStatusResponse> respStatus = null;
            string errorMessage = string.Empty;

            respStatus = await _userService?.GetLoginUserStatusAsync();

            if (respStatus?.Data != null)
            {
                if (respStatus.Data.IsAcive && respStatus.Data.IsRestricted)
                {
                    errorMessage = LocalizationStrings.RestrictedAccountErrorText;
                }
                else if (!respStatus.Data.IsAcive)
                {
                    errorMessage = LocalizationStrings.DeactivatedAccountErrorText;
                }
            }
            else if (respStatus != null && respStatus.Data == null &&
                     respStatus.Code == EResponseCode.NoDataFound)
            {
                errorMessage = LocalizationStrings.CreateAccountAlert;
            }

            return errorMessage;
        }

        public async Task GetFillDataForPickersAsync()
        {
            if (!string.IsNullOrEmpty(WebServices.TokenString))
            {
                var contractors = await WebServices.GetContractors();
                if (contractors?.Count > 0)
                {
                    // Contractors with WorkTypeId 4, 4, 7 and null give two work types, 4 and 7,
                    // each named after the first contractor in its group.
                    ReportData.SharedInstance.ContractorList = contractors;
                    // the work types are those of the contractors: no other call brings them
                    ReportData.SharedInstance.WorkTypeList = contractors.Where(c => c.WorkTypeId != null).GroupBy(c => c.WorkTypeId)
                        .Select(g => new WorkTypeRm { ID = g.Key.Value, Name = g.First().WorkTypeName }).ToList();
                }

                // Facilities, locations and asset categories are refreshed between contractors and
                // assets; this call applies its own cache fallback for categories.
                await GetFillDataForPickersLocalizationDependingAsync();

                var assets = await WebServices.GetAssetsAsync();
                if (assets?.Count > 0)
                {
                    ReportData.SharedInstance.AssetsList = assets;
                }

                var incidentUnits = await WebServices.GetIncidentUnitsAsync();
                if (incidentUnits?.Count > 0)
                {
                    ReportData.SharedInstance.IncidentUnits = incidentUnits;
                }
            }

            // Runs even without a token, taking employees from the picker API or the local cache.
            await GetUsersListAsync();
        }

        public async Task GetUsersListAsync()
        {
            // Employees are sorted by FullCombinedName; unlike the other picker lists, they are
            // read from the cache on failure but never written to it here.
            var employessResult = await _pickerApiService.GetEmployessAsync();

            if (employessResult is { IsSuccess: true, Data: { }})
            {
                List<EmployeeResponse> employees = employessResult.Data.OrderBy(c => c.FullCombinedName).ToList();
                ReportData.SharedInstance.EmployeeList = employees;
            }
            else
            {
                // If the cache returns null, the null-conditional leaves EmployeeList null.
                ReportData.SharedInstance.EmployeeList = DataAccess.Instance.GetItems<EmployeeResponse>()?.OrderBy(c => c.FullCombinedName).ToList();
            }
        }

        /// <summary>
        /// Each list replaces the shared one only when the call returns at least one item; a null
        /// or empty result keeps the previous list.
        /// </summary>
        public async Task GetFacilityLocationsAsync()
        {
            var facilities = await WebServices.GetFacilitiesAsync();
            if (facilities?.Count > 0)
            {
                ReportData.SharedInstance.UserFacilities = facilities;
            }

           var locations = await WebServices.GetLocations();
            if (locations?.Count > 0)
            {
                ReportData.SharedInstance.LocationList = locations;
            }
        }

        /// <summary>
        /// Facilities and locations are refreshed first, then asset categories with the sort,
        /// publish and cache-or-fallback pattern.
        /// </summary>
        public async Task GetFillDataForPickersLocalizationDependingAsync()
        {
            await GetFacilityLocationsAsync();

            // Get Assets Category
            var responseAssetsCategory = await _pickerApiService.GetAssetCategoryAsync();

            if (responseAssetsCategory is {IsSuccess: true, Data: { }})
            {
                var assetsCategoryList = responseAssetsCategory.Data.OrderBy(i => i.Name).ToList();
                ReportData.SharedInstance.AssetCategoriesList = assetsCategoryList;

                DataAccess.Instance.DeleteTable<AssetCategoryModelRmt>();
                DataAccess.Instance.InsertItems(assetsCategoryList);
            }
            else
            {
                ReportData.SharedInstance.AssetCategoriesList = DataAccess.Instance.GetItems<AssetCategoryModelRmt>();
            }
        }
    }
}
