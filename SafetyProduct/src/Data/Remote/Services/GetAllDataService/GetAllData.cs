/*
 * Runs the loading of company data after sign-in. It fetches the user's company configuration,
 * stores roles, flags and identity in the settings manager, then loads certification data,
 * observation tags, picker data and company settings in parallel. Separate entry points sync audit
 * forms and language settings. Both read values from settings that the configuration step writes,
 * so that step is expected to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Prism.Ioc;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.LocalisationServices;
using SafetyProduct.Contracts.Repositories;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Mappers;
using SafetyProduct.Data.Remote.Services.Audit;
using SafetyProduct.Data.Remote.Services.User;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.UserSettings;
using Xamarin.Forms;

namespace SafetyProduct.Data.Remote.Services.GetAllDataService
{
    public class GetAllData : IGetAllData
    {
        private readonly ILegacyCompanyProviderService _legacyCompanyService;
        private readonly ISettingsManager _settings;
        private readonly ICertificationManagementService _certificationManagementService;
        private readonly ICertificationManagementRepository _certificationManagementRepository;
        private readonly ICompanyDataService _companyDataService;
        private readonly ILocalizationService _localizationService;
        private readonly IUserSettingsService _userSettingsService;
        private readonly IAuditService _auditService;

        public GetAllData(ILegacyCompanyProviderService legacyCompanyService, ISettingsManager settings,
            ICertificationManagementService certificationManagementService, ICompanyDataService companyDataService,
            ICertificationManagementRepository certificationManagementRepository, ILocalizationService localizationService,
            IUserSettingsService userSettingsService, IAuditService auditService)
        {
            _legacyCompanyService = legacyCompanyService;
            _settings = settings;
            _certificationManagementService = certificationManagementService;
            _certificationManagementRepository = certificationManagementRepository;
            _companyDataService = companyDataService;
            _localizationService = localizationService;
            _userSettingsService = userSettingsService;
            _auditService = auditService;
        }

        /// <summary>
        /// Runs only for certification admins, supervisors and safety pros. It loads certificates,
        /// certified employees and employee groups in turn, and saves each one only if its own
        /// response succeeded with data.
        /// </summary>
        private async Task LoadCetrificatesDataAsync()
        {
            if (!_settings.UserRoles.IsCertificationAdminOrSuperVisorOrSafetyPro) return;
            var certicatesResp = await _certificationManagementService.GetAllCertificatesAsync();
            if (certicatesResp != null && certicatesResp.IsSuccess && certicatesResp.Data != null)
            {
                await _certificationManagementRepository.SaveCertificatesAsync(certicatesResp.Data);
            }
            var employeesResp = await _certificationManagementService.GetAllCertifiedEmployeesAsync();
            if (employeesResp != null && employeesResp.IsSuccess && employeesResp.Data != null)
            {
                // Each employee's certification list is filled in before saving, so the repository
                // stores employees together with their certifications.
                await GetFullCertificationsDataGroupsAsync(employeesResp.Data);
                await _certificationManagementRepository.SaveEmployeesAsync(employeesResp.Data);
            }
            var employeesGroupsResp = await _certificationManagementService.GetEmployeeGroupsAsync();
            if (employeesGroupsResp != null && employeesGroupsResp.IsSuccess && employeesGroupsResp.Data != null)
            {
                await _certificationManagementRepository.SaveEmployeesGroupsAsync(employeesGroupsResp.Data);
            }
        }

        /// <summary>
        /// Fetches full certificate data once and gives each employee the certificates whose UserId
        /// equals the employee's Id, ordered by CertificationStatus. If that fetch fails, the
        /// employee lists are left as they came.
        /// </summary>
        private async Task GetFullCertificationsDataGroupsAsync(List<CertifiedEmployeeModel> employeeModels)
        {
            var allCertsResp = await _certificationManagementService.GetAllCertificatesFullDataAsync();
            if (allCertsResp != null && allCertsResp.IsSuccess && allCertsResp.Data != null)
            {
                foreach (var item in employeeModels)
                {
                    item.Certifications = allCertsResp.Data
                        .Where(c => c.UserId == item.Id)
                        .OrderBy(c => c.CertificationStatus)
                        .ToList();
                }
            }
        }

        /// <summary>
        /// IsSucces is false only when an exception escapes. Individual calls that fail without
        /// throwing still count as success here.
        /// </summary>
        public async Task<ResponseResult> GetAllCompanyDataAsync()
        {
            var result = new ResponseResult();
            try
            {
                var userConfigResponse = await _legacyCompanyService.GetCompanyConfigurationAsync();
                if (userConfigResponse != null)
                {
                    // UserRoles must be set before LoadCetrificatesDataAsync starts, because that
                    // method checks these roles to decide whether it runs.
                    _settings.UserRoles = userConfigResponse.Data;
                    _settings.UsersId = userConfigResponse.Data.UserId;
                    _settings.ConnectionTypeId = userConfigResponse.Data.ConnectionTypeId;
                    _settings.IsStructuralAssetEnabled = userConfigResponse.Data.IsStructuralAssetsEnabled;
                    _settings.UserName = userConfigResponse.Data.UserName;
                    _settings.IsSIFReportFlagEnabled = userConfigResponse.Data.IsSIFReportFlagEnabled;
                    _settings.IsSecuritySocialConcernEnabled = userConfigResponse.Data.IsSecuritySocialConcernEnabled;
                    if (!string.IsNullOrEmpty(userConfigResponse.Data.Email))
                    {
                        _settings.UsersEmail = userConfigResponse.Data.Email;
                    }
                }

                // The four loads are started before any is awaited, so they run concurrently.
                // WhenAll finishes once all of them have completed.
                var certificationsTask = LoadCetrificatesDataAsync();
                var obserationsTask = _companyDataService.GetObservationTagsAsync();
                var fillSomeData = _companyDataService.GetFillDataForPickersAsync();
                var companySettings = _companyDataService.GetCompanySettingsAsync();

                await Task.WhenAll(certificationsTask, obserationsTask, fillSomeData, companySettings);

                // The user's own certification model is fetched only after the parallel loads, and
                // only when the configuration enables certification management.
                if (userConfigResponse.Data.IsCertificationManagementEnabled)
                {
                    var myCefiticationModelResp = await _certificationManagementService.GetSelfCertificationModelAsync();
                    if (myCefiticationModelResp?.Data != null && myCefiticationModelResp.IsSuccess)
                    {
                        _settings.MyCertifiedEmployeeModel = myCefiticationModelResp.Data;
                    }
                }
                result.IsSucces = true;
                result.FailedResponse = null;
            }
            catch (Exception ex)
            {
                result.IsSucces = false;
            }

            return result;
        }
        
        /// <summary>
        /// Depends on UserRoles already being in settings. When roles are null or the audit module
        /// is off, nothing is synced.
        /// </summary>
        public async Task GetAllAuditFormsCompanyDataAsync()
        {
            if (_settings.UserRoles?.IsAuditModuleEnabled == true)
            {
                await _auditService.SyncAuditFormsAsync();
            }
        }

        /// <summary>
        /// The stored language is applied first, so the UI has a language offline. When online, the
        /// server's language and language list replace the local ones, and the language is applied
        /// again.
        /// </summary>
        public async Task GetLanguageSettingsAsync()
        {
            _localizationService.SetCurrentLanguage(_settings.UsersLanguageCode);
            if (WebServices.WebServices.HasNetworkConnection())
            {
                var userSettings =
                    await _userSettingsService.GetUserCurrentSettingsSettingsAsync();
                if (userSettings != null && userSettings.IsSuccess && userSettings.Data != null)
                {
                    // A null language id from the server falls back to 1.
                    _settings.UsersLanguageCode = userSettings.Data.LanguageId ?? 1;
                    // The language table is emptied before inserting, so it holds only the list
                    // returned last.
                    DataAccess.Instance.DeleteTable<NameApiModel>();
                    DataAccess.Instance.InsertItems(userSettings.Data.Languages);
                }
                _localizationService.SetCurrentLanguage(_settings.UsersLanguageCode);
            }
        }
    }
}
