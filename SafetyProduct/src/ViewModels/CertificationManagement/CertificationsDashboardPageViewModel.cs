/*
 * Drives a certification dashboard that shows three employee counts (total, expiring soon,
 * expired) for the current credential filter, and opens drill-down lists and multi-selection
 * filter pages. On first navigation it loads employee groups, facilities and certificates from the
 * network, falling back to repository copies. It then pulls the saved filter, asks the service for
 * aggregated counts and builds the button titles. The filter service's full model is shared state,
 * edited by the pages opened from here. A snapshot of it is kept so edits that were never saved
 * can be rolled back in OnDisappearing.
 */
#region USING_DIRECTIVES

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.AppModel;
using Prism.Navigation;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Repositories;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models;
using SafetyProduct.Models.Credentials;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.DomainModels.General;
using SafetyProduct.Resources;
using Xamarin.Forms;

#endregion

namespace SafetyProduct.ViewModels.CertificationManagement
{
    public class CertificationsDashboardPageViewModel : NewBaseViewModel, IPageLifecycleAware
    {
        #region -- Private helpers --

        /// <summary>
        /// OnDisappearing compares the navigation stack depth against this value to decide whether
        /// to roll back unsaved filter edits.
        /// </summary>
        private const int PAGES_IN_STACK_IF_GO_TO_DASHBOARD = 2;

        /// <summary>
        /// Stays false until OnNavigatingTo has finished its first full load, so OnAppearing skips
        /// its reload while that load is still running.
        /// </summary>
        private bool _isNotFirstCall;
        /// <summary>
        /// Copy of the filter service's full model taken after the initial load, after clearing and
        /// after saving as default; OnDisappearing restores it.
        /// </summary>
        private CredentialsFilterFullModel _originalFilterModel;

        #endregion

        #region -- Public properties --

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// always receive the same instance; the ten commands below follow the same pattern.
        /// </summary>
        public ICommand OpenEmployeeGroupsCommand => _openEmployeeGroupsCommand ?? (_openEmployeeGroupsCommand = new Command(
            async () =>
            {
                await OpenEmployeeGroupsCommandAsync();
            }
        ));

        public ICommand OpenEmployeeLookupCommand => _openEmployeeLookupCommand ?? (_openEmployeeLookupCommand = new Command(
            async () =>
            {
                await OpenEmployeeLookupAsync();
            }
        ));

        public ICommand OpenCertifiedEmployeesCommand => _openCertifiedEmployeesCommand ?? (_openCertifiedEmployeesCommand = new Command(
            async () =>
            {
                await OpenCertifiedEmployeesFilterAsync();
            }
        ));

        public ICommand OpenSoonExpiredCertificationsCommand => _openSoonExpiredCertifications ?? (_openSoonExpiredCertifications = new Command(
            async () =>
            {
                await OpenSoonExpiredCertificationsAsync();
            }
        ));

        public ICommand OnSelectFacilityCommand => _onSelectFacilityCommand ?? (_onSelectFacilityCommand = new Command(
            async () =>
            {
                await OnSelectFacilityFilterCommanAsync();
            }
        ));

        public ICommand OpenExpiredCertifiedCommand => _openExpiredCertifiedCommand ?? (_openExpiredCertifiedCommand = new Command(
            async () =>
            {
                await OpenExpiredCertifiedAsync();
            }
        ));

        public ICommand SetCurrentFilterAsDefaultCommand => _setCurrentFilterAsDefaultCommand ?? (_setCurrentFilterAsDefaultCommand = new Command(
            async () =>
            {
                await OnSetCurrentFilterAsDefaultCommandAsync();
            }
        ));

        public ICommand ClearFiltersCommand => _clearFiltersCommand ?? (_clearFiltersCommand = new Command(
            async () =>
            {
                await OnClearFiltersCommandAsync();
            }
        ));

        public ICommand OpenCertificationsFilter => _openCertificationsFilter ?? (_openCertificationsFilter = new Command(
            async () =>
            {
                await OpenCertificationsFilterAsync();
            }
        ));

        public ICommand OpenMyCredentialsCommand => _openMyCredentialsCommand ?? (_openMyCredentialsCommand = new Command(
            async () =>
            {
                await OpenMyCredentialsCommandAsync();
            }
        ));

        public string FacilitiesFilterTitle
        {
            get => _facilitiesFilterTitle;
            set => SetProperty(ref _facilitiesFilterTitle, value);
        }

        public string EmployeeGroupsTitle
        {
            get => _employeeGroupsTitle;
            set => SetProperty(ref _employeeGroupsTitle, value);
        }

        public string CertificateFilterTitle
        {
            get => _certificateFilterTitle;
            set => SetProperty(ref _certificateFilterTitle, value);
        }

        /// <summary>
        /// Bound counter for the total; the related command returns early when it is zero, so
        /// nothing opens for an empty category.
        /// </summary>
        public int CertifiedEmployeesCount
        {
            get => _certifiedEmployeesCount;
            set => SetProperty(ref _certifiedEmployeesCount, value);
        }

        public int SoonExpiredEmployeesCount
        {
            get => _soonExpiredEmployeesCount;
            set => SetProperty(ref _soonExpiredEmployeesCount, value);
        }

        public int ExpiredEmployeesCount
        {
            get => _expiredEmployeesCount;
            set => SetProperty(ref _expiredEmployeesCount, value);
        }

        #endregion

        #region -- Private helper properties --

        private readonly ITplPopupNavigation _popupService;
        private readonly ISynchronizeCredentialsFilterService _saveCredentialsFilterService;
        private readonly ISettingsManager _settings;

        private readonly ICertificationManagementService _certificationManagementService;
        private readonly ICertificationManagementRepository _certificationManagementRepository;

        private readonly ICompanyDataProviderService _companyDataProviderService;
        private readonly ICompanyDataRepository _companyDataRepository;
        private readonly ICredentialsFilterService _credentialsFilterService;
        private readonly ILegacyCompanyProviderService _legacyCompanyService;

        /// <summary>
        /// Backend-shaped filter used both for the aggregated counts and as the source of ids when
        /// paging employees in NavigateToCredentialsAsync.
        /// </summary>
        private CredentialFilterModel _currentFilterModel;

        private ICommand _openEmployeeGroupsCommand;
        private ICommand _openEmployeeLookupCommand;
        private ICommand _openCertifiedEmployeesCommand;
        private ICommand _openSoonExpiredCertifications;
        private ICommand _onSelectFacilityCommand;
        private ICommand _openExpiredCertifiedCommand;
        private ICommand _setCurrentFilterAsDefaultCommand;
        private ICommand _clearFiltersCommand;
        private ICommand _openCertificationsFilter;
        private ICommand _openMyCredentialsCommand;

        private string _facilitiesFilterTitle;
        private string _employeeGroupsTitle;
        private string _certificateFilterTitle;

        private int _certifiedEmployeesCount;
        private int _soonExpiredEmployeesCount;
        private int _expiredEmployeesCount;

        /// <summary>
        /// These start empty but are replaced by whatever the service or repository returns, so
        /// after loading they may also be null.
        /// </summary>
        private List<FacilityModel> _facilityList = new List<FacilityModel>();
        private List<CertificateModel> _certificatesList = new List<CertificateModel>();
        private List<Models.UserSettings.NameApiModel> _allEmployeeGroups = new List<Models.UserSettings.NameApiModel>();

        #endregion

        #region -- Constructor --

        public CertificationsDashboardPageViewModel(
            ICertificationManagementService certificationManagementService,
            ICertificationManagementRepository certificationManagementRepository,
            INavigationService navigationService,
            ICompanyDataProviderService companyDataProviderService,
            ICompanyDataRepository companyDataRepository,
            ITplPopupNavigation popupService,
            ICredentialsFilterService credentialsFilterService,
            ISynchronizeCredentialsFilterService saveCredentialsFilterService,
            ISettingsManager settings,
            ILegacyCompanyProviderService legacyCompanyService
        ) : base(navigationService)
        {
            _certificationManagementService = certificationManagementService;
            _certificationManagementRepository = certificationManagementRepository;

            _companyDataProviderService = companyDataProviderService;
            _companyDataRepository = companyDataRepository;

            _popupService = popupService;
            _credentialsFilterService = credentialsFilterService;
            _saveCredentialsFilterService = saveCredentialsFilterService;
            _settings = settings;
            _legacyCompanyService = legacyCompanyService;
        }

        #endregion

        #region -- Public helper methods --

        /// <summary>
        /// Runs as async void, so the snapshot and the flag are set only after the whole load
        /// completes; an exception after the load's own try block would not reach the caller.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            await LoadCertificationsDataAsync();
            // The snapshot is taken after the saved filter has been applied by the load, so a
            // rollback returns to the server's default rather than an empty filter.
            _originalFilterModel = _credentialsFilterService.CopyCredentialsFilterFullModel(_credentialsFilterService.CredentialsFilterFullModel);
            _isNotFirstCall = true;
        }

        #endregion

        #region -- Private helper methods --

        /// <summary>
        /// A null argument means the saved filter is fetched from the server again; otherwise the
        /// given filter is used as is. If the counts request returns null or no data, the three
        /// counters keep their previous values.
        /// </summary>
        private async Task LoadFilteringDataAsync(CredentialFilterModel currentFilterModel)
        {
            if (currentFilterModel == null)
            {
                _currentFilterModel = await LoadFilterSettingsAsync();
            }
            else
            {
                _currentFilterModel = currentFilterModel;
            }

            if (_currentFilterModel != null)
            {
                var response = await _certificationManagementService.GetAggregatedCredentialDataAsync(_currentFilterModel);
                if (response != null && response.Data != null)
                {
                    ExpiredEmployeesCount = response.Data.Expired;
                    SoonExpiredEmployeesCount = response.Data.Expiring;
                    CertifiedEmployeesCount = response.Data.Total;
                }
            }
        }

        /// <summary>
        /// Passes the self-certification model that OnAppearing fetches in the background, so it
        /// holds whatever was last stored in settings.
        /// </summary>
        private async Task OpenMyCredentialsCommandAsync()
        {
            var navigationParams = new NavigationParameters
            {
                { "CertifiedEmployeeModel", _settings.MyCertifiedEmployeeModel }
            };

            await NavigationService.NavigateAsync<EmployeeCertificationDetailsPageViewModel>(navigationParams, null, true);
        }

        private async Task OpenEmployeeGroupsCommandAsync()
        {
            // Only an empty list stops navigation here.
            if (_allEmployeeGroups?.Count() == 0)
            {
                return;
            }

            var navigationParams = new NavigationParameters
            {
                { "FilterSettings", _credentialsFilterService.GetEmployeeGroupsFilterCollection(_allEmployeeGroups)}
            };
            await NavigationService.NavigateAsync<MultySelectionCheckBoxListPageViewModel>(navigationParams, null, true);
        }

        /// <summary>
        /// For each of the three filter sections the title shows the checked count, or the "all"
        /// placeholder when nothing is checked or the section has no items. Example: 3 of 10
        /// facilities checked gives "3 " followed by the localized Selected text.
        /// </summary>
        private void SetTitlesForButtons()
        {
            var facilitiesFilters = _credentialsFilterService.CredentialsFilterFullModel.FacilityFilter?.Items;
            if ((facilitiesFilters?.Count() ?? 0) > 0)
            {
                // The checked items are counted twice, once for the test and once for the title
                // text.
                if (facilitiesFilters.Where(item => item.IsChecked).Count() > 0)
                {
                    FacilitiesFilterTitle = $"{facilitiesFilters.Where(item => item.IsChecked).Count()} {LocalizationStrings.Selected}";
                }
                else
                {
                    FacilitiesFilterTitle = LocalizationStrings.AllPlaceHolderForSelection;
                }
            }
            else
            {
                FacilitiesFilterTitle = LocalizationStrings.AllPlaceHolderForSelection;
            }

            var employeeGroupsFilters = _credentialsFilterService.CredentialsFilterFullModel.EmployeeGroupsFilter?.Items;
            if ((employeeGroupsFilters?.Count() ?? 0) > 0)
            {
                if (employeeGroupsFilters.Where(item => item.IsChecked).Count() > 0)
                {
                    EmployeeGroupsTitle = $"{employeeGroupsFilters.Where(item => item.IsChecked).Count()} {LocalizationStrings.Selected}";
                }
                else
                {
                    EmployeeGroupsTitle = LocalizationStrings.AllPlaceHolderForSelection;
                }
            }
            else
            {
                EmployeeGroupsTitle = LocalizationStrings.AllPlaceHolderForSelection;
            }

            var credentialsFilters = _credentialsFilterService.CredentialsFilterFullModel.CredentialsFilter?.Items;
            if ((credentialsFilters?.Count() ?? 0) > 0)
            {
                if (credentialsFilters.Where(item => item.IsChecked).Count() > 0)
                {
                    CertificateFilterTitle = $"{credentialsFilters.Where(item => item.IsChecked).Count()} {LocalizationStrings.Selected}";
                }
                else
                {
                    CertificateFilterTitle = LocalizationStrings.AllPlaceHolderForSelection;
                }
            }
            else
            {
                CertificateFilterTitle = LocalizationStrings.AllPlaceHolderForSelection;
            }
        }

        /// <summary>
        /// The local filter is cleared before the network check, so it is cleared even when offline
        /// and the alert is shown.
        /// </summary>
        private async Task OnClearFiltersCommandAsync()
        {
            _credentialsFilterService.ClearCredentialsFilter();
            if (WebServices.HasNetworkConnection())
            {
                using (DialogService.Loading(LocalizationStrings.Loading))
                {
                    // Server reset must complete before the reload, otherwise the reload would
                    // fetch the old saved filter and re-apply it.
                    await _saveCredentialsFilterService.ResetCredentilasFilter();
                    await LoadFilterSettingsAsync();
                    await LoadFilteringDataAsync(null);
                }

                // Re-snapshotting makes the cleared state the one OnDisappearing restores, instead
                // of the filter from before the clear.
                _originalFilterModel = _credentialsFilterService.CopyCredentialsFilterFullModel(_credentialsFilterService.CredentialsFilterFullModel);
                SetTitlesForButtons();
            }
            else
            {
                await DialogService.AlertAsync(
                    LocalizationStrings.InternetRequired,
                    LocalizationStrings.RetrieveSession_InternetRequired,
                    LocalizationStrings.OK);
            }
        }

        /// <summary>
        /// After the user confirms, the snapshot and the local save happen before the network
        /// check, so the current filter becomes the local default even when offline and the
        /// internet alert is shown.
        /// </summary>
        private async Task OnSetCurrentFilterAsDefaultCommandAsync()
        {
            if (await DialogService.ConfirmAsync(LocalizationStrings.AreYouSureToSaveFilters, string.Empty, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                _originalFilterModel = _credentialsFilterService.CopyCredentialsFilterFullModel(_credentialsFilterService.CredentialsFilterFullModel);
                _credentialsFilterService.SaveLocallyCredentialsFilterFullModel();
                if (WebServices.HasNetworkConnection())
                {
                    bool response = false;
                    using (DialogService.Loading(LocalizationStrings.Loading))
                    {
                        // The full model is cast to the backend shape for the save; counts are
                        // reloaded from the server's saved filter only when the save reports
                        // success.
                        response = await _saveCredentialsFilterService.SaveCredentilasFilter(_credentialsFilterService.CastFilterCollectionForBackend());
                        if (response)
                        {
                            await LoadFilteringDataAsync(null);
                        }
                    }

                    // The result alert is shown after the loading dialog has been disposed, so the
                    // two dialogs never overlap.
                    if (response)
                    {
                        await DialogService.AlertAsync(
                            LocalizationStrings.Success,
                            null,
                            LocalizationStrings.OK);
                    }
                    else
                    {
                        await DialogService.AlertAsync(
                            LocalizationStrings.SomethingWentWrong,
                            null,
                            LocalizationStrings.OK);
                    }
                }
                else
                {
                    await DialogService.AlertAsync(
                        LocalizationStrings.InternetRequired,
                        LocalizationStrings.RetrieveSession_InternetRequired,
                        LocalizationStrings.OK);
                }

            }
        }

        /// <summary>
        /// Expired employees are requested with the Archived status value.
        /// </summary>
        private async Task OpenExpiredCertifiedAsync()
        {
            if (ExpiredEmployeesCount == 0)
            {
                return;
            }
            await NavigateToCredentialsAsync(CertificationStatuses.Archived);
        }

        /// <summary>
        /// Fetches every page of employees matching the current filter and the given status, then
        /// opens a list of the matching entries from the shared report data. Offline, only an alert
        /// is shown; with no results, nothing opens.
        /// </summary>
        private async Task NavigateToCredentialsAsync(CertificationStatuses certificationStatus)
        {
            if (WebServices.HasNetworkConnection())
            {
                using (DialogService.Loading(LocalizationStrings.Loading))
                {
                    // Ids are copied from the current backend filter; the status is the enum's
                    // integer value and paging starts at page 1.
                    var requestModel = new CredentialFilterSettings
                    {
                        CredentialIds = _currentFilterModel.CredentialIds,
                        EmployeeGroupIds = _currentFilterModel.EmployeeGroupIds,
                        FacilityIds = _currentFilterModel.FacilityIds,
                        StatusId = (int)certificationStatus,
                        Page = 1,
                    };

                    var employees = new List<BaseCertifyEmployeeModel>();

                    // Paging stops at the first null or empty page. Example: pages 1 and 2 return
                    // 50 and 20 employees and page 3 returns none, so three requests are made and
                    // 70 employees are collected.
                    while (true)
                    {
                        var collection = await _certificationManagementService.GetCertifyEmployeesAsync(requestModel);
                        // The page number is advanced before the emptiness check, so it is already
                        // past the last page when the loop exits.
                        requestModel.Page += 1;

                        if (collection == null || collection.Count <= 0)
                        {
                            break;
                        }

                        employees.AddRange(collection);
                    }

                    if (employees.Count == 0)
                    {
                        return;
                    }

                    // Inner join on the employee id: only employees also present in the shared
                    // report data list are kept, and the shared entries, not the fetched models,
                    // are passed on. An id matching several shared entries yields one entry per
                    // match.
                    var result = employees.Join(ReportData.SharedInstance.EmployeeList, firstItem => firstItem.Id, secondItem => secondItem.ID, (firstItem, secondItem) => secondItem);
                    var navigationParams = new NavigationParameters
                    {
                        { "List", result.ToList() }
                    };
                    await NavigationService.NavigateAsync<CertificationEmployeesListPageViewModel>(navigationParams, null, true);
                }
            }
            else
            {
                await DialogService.AlertAsync(
                    LocalizationStrings.InternetRequired,
                    LocalizationStrings.RetrieveSession_InternetRequired,
                    LocalizationStrings.OK);
            }
        }

        private async Task OpenSoonExpiredCertificationsAsync()
        {
            if (SoonExpiredEmployeesCount == 0)
            {
                return;
            }
            await NavigateToCredentialsAsync(CertificationStatuses.SoonExpired);
        }

        /// <summary>
        /// Despite its name this opens the employee list for the Active status, not a filter page.
        /// </summary>
        private async Task OpenCertifiedEmployeesFilterAsync()
        {
            if (CertifiedEmployeesCount == 0)
            {
                return;
            }
            await NavigateToCredentialsAsync(CertificationStatuses.Active);
        }

        /// <summary>
        /// The service builds the selection collection from the certificate list; the
        /// multi-selection page edits it and OnAppearing picks up the edits on return.
        /// </summary>
        private async Task OpenCertificationsFilterAsync()
        {
            if (_certificatesList?.Count() == 0)
            {
                return;
            }

            var navigationParams = new NavigationParameters
            {
                { "FilterSettings", _credentialsFilterService.GetFilterCetrificatesCollection(_certificatesList)}
            };
            await NavigationService.NavigateAsync<MultySelectionCheckBoxListPageViewModel>(navigationParams, null, true);
        }

        /// <summary>
        /// Uses the locally held shared employee list, not the network, and keeps only active
        /// employees.
        /// </summary>
        private async Task OpenEmployeeLookupAsync()
        {
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                var employees = ReportData.SharedInstance.EmployeeList.Where(user => user.IsAcive).ToList();

                // Returning inside the using block still disposes the loading dialog.
                if (employees?.Count <= 0)
                {
                    return;
                }

                var navigationParams = new NavigationParameters
                {
                    { "List", employees },
                };

                await NavigationService.NavigateAsync<CertificationEmployeesListPageViewModel>(navigationParams, null, true);
            }
        }

        /// <summary>
        /// Same pattern as the certificates filter, built from the facility list.
        /// </summary>
        private async Task OnSelectFacilityFilterCommanAsync()
        {
            if (_facilityList?.Count() == 0)
            {
                return;
            }

            NavigationParameters navigationParams = new NavigationParameters
            {
                { "FilterSettings", _credentialsFilterService.GetFilterFacilitiessCollection(_facilityList)}

            };
            await NavigationService.NavigateAsync<MultySelectionCheckBoxListPageViewModel>(navigationParams, null, true);
        }

        /// <summary>
        /// Offline, nothing is loaded and the loading dialog simply closes; any exception inside
        /// the sequence is shown to the user as its stack trace.
        /// </summary>
        private async Task LoadCertificationsDataAsync()
        {
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                if (WebServices.HasNetworkConnection())
                {
                    try
                    {
                        // The three lists are fetched first because the filter collections and
                        // titles below are built from them.
                        await GetEmployeeGroupsAsync();
                        await GetEmployeeFacilityesAsync();
                        await GetCertificatesAsync();
                        await LoadFilteringDataAsync(null);
                        // These three calls' return values are discarded, so they are made only
                        // for their effect on the filter service's state, with empty lists passed
                        // in place of null ones.
                        _credentialsFilterService.GetFilterCetrificatesCollection(_certificatesList ?? new List<CertificateModel>());
                        _credentialsFilterService.GetEmployeeGroupsFilterCollection(_allEmployeeGroups ?? new List<Models.UserSettings.NameApiModel>());
                        _credentialsFilterService.GetFilterFacilitiessCollection(_facilityList ?? new List<FacilityModel>());
                        // The saved filter is fetched and cast to the mobile shape again after the
                        // collections are built, then the titles are computed from the resulting
                        // state.
                        await LoadFilterSettingsAsync();
                        SetTitlesForButtons();
                    }
                    catch (Exception e)
                    {
                        await DialogService.AlertAsync(e.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the saved filter from the server and, when there is one, casts it into the
        /// mobile filter collections; the backend-shaped model is returned so callers can use it
        /// for count requests.
        /// </summary>
        private async Task<CredentialFilterModel> LoadFilterSettingsAsync()
        {
            var currentFilterModel = await _saveCredentialsFilterService.GetCredentialsFilter();
            if (currentFilterModel != null)
            {
                _credentialsFilterService.CastFilterCollectionForMobile(currentFilterModel);
            }

            return currentFilterModel;
        }

        /// <summary>
        /// Network first: on a successful response with data the groups are cached in the
        /// repository; otherwise the repository copy is used. Either way the list is sorted by
        /// name.
        /// </summary>
        private async Task GetEmployeeGroupsAsync()
        {
            var employeesGroupsResp = await _certificationManagementService.GetEmployeeGroupsAsync();
            if (employeesGroupsResp != null && employeesGroupsResp.IsSuccess && employeesGroupsResp.Data != null)
            {
                await _certificationManagementRepository.SaveEmployeesGroupsAsync(employeesGroupsResp.Data);
                _allEmployeeGroups = employeesGroupsResp.Data?.OrderBy(item => item.Name).ToList();
            }
            else
            {
                // When the repository also returns no data, the list becomes null.
                _allEmployeeGroups = (await _certificationManagementRepository.GetAllCertifiedEmployeesGroupsAsync()).Data?.OrderBy(item => item.Name).ToList();
            }
        }

        /// <summary>
        /// Same network-first, repository-fallback pattern for facilities, without sorting.
        /// </summary>
        private async Task GetEmployeeFacilityesAsync()
        {
            var facilityResponse = await _companyDataProviderService.GetAllFacilitiesAsync();
            if (facilityResponse != null && facilityResponse.IsSuccess && facilityResponse.Data != null)
            {
                await _companyDataRepository.SaveFacilitiesAsync(facilityResponse.Data);
                _facilityList = facilityResponse.Data;
            }
            else
            {
                _facilityList = (await _companyDataRepository.GetAllFacilitiesAsync()).Data;
            }
        }

        /// <summary>
        /// Same network-first, repository-fallback pattern for certificates, without sorting.
        /// </summary>
        private async Task GetCertificatesAsync()
        {
            var certificatesResp = await _certificationManagementService.GetAllCertificatesAsync();
            if (certificatesResp != null && certificatesResp.IsSuccess && certificatesResp.Data != null)
            {
                await _certificationManagementRepository.SaveCertificatesAsync(certificatesResp.Data);
                _certificatesList = certificatesResp.Data;
            }
            else
            {
                _certificatesList = (await _certificationManagementRepository.GetAllCertificatesAsync()).Data;
            }
        }

        /// <summary>
        /// Keeps only employees whose Certifications collection is non-null and has at least one
        /// item.
        /// </summary>
        private List<CertifiedEmployeeModel> FilterEmployeesWithCertifications(IEnumerable<CertifiedEmployeeModel> list)
        {
            return list.Where(i => i.Certifications?.Any() == true).ToList();
        }

        #endregion

        #region -- IPageLifecycleAware implementation --

        /// <summary>
        /// On every appearance after the first load, counts are recomputed from the in-memory
        /// filter cast to backend shape, so selections made on a filter page show up without being
        /// saved. Titles are refreshed after the loading dialog closes.
        /// </summary>
        public async void OnAppearing()
        {
            if (_isNotFirstCall)
            {
                using (DialogService.Loading(LocalizationStrings.Loading))
                {
                    await LoadFilteringDataAsync(_credentialsFilterService.CastFilterCollectionForBackend());
                }

                SetTitlesForButtons();
            }
            // Both requests are started without being awaited; their continuations write into
            // settings whenever they finish and do not block the page.
            if (WebServices.HasNetworkConnection())
            {
                _ = _legacyCompanyService.GetCompanyConfigurationAsync().ContinueWith((task) =>
                {
                    // Settings are updated only when the configuration response has data;
                    // otherwise the stored values stay as they were.
                    if (task.Result != null && task.Result.Data != null)
                    {
                        _settings.UserRoles = task.Result.Data;
                        _settings.UsersId = task.Result.Data.UserId;
                        _settings.ConnectionTypeId = task.Result.Data.ConnectionTypeId;
                        _settings.IsStructuralAssetEnabled = task.Result.Data.IsStructuralAssetsEnabled;
                        _settings.UserName = task.Result.Data.UserName;
                    }
                });

                _ = _certificationManagementService.GetSelfCertificationModelAsync().ContinueWith((taskSelfCertificationModel) =>
                {
                    if (taskSelfCertificationModel.Result != null)
                    {
                        // The stored model is replaced by the response's Data whenever a response
                        // object arrives, even if that Data is null.
                        _settings.MyCertifiedEmployeeModel = taskSelfCertificationModel.Result.Data;
                    }
                });
            }
        }

        /// <summary>
        /// When the navigation stack holds exactly the configured number of pages, the shared
        /// filter is reset to a copy of the snapshot and saved locally, discarding edits that were
        /// never saved as default.
        /// </summary>
        public void OnDisappearing()
        {
            if (Application.Current.MainPage.Navigation.NavigationStack.Count == PAGES_IN_STACK_IF_GO_TO_DASHBOARD)
            {
                _credentialsFilterService.CredentialsFilterFullModel = _credentialsFilterService.CopyCredentialsFilterFullModel(_originalFilterModel);
                _credentialsFilterService.SaveLocallyCredentialsFilterFullModel();
            }
        }
        #endregion
    }
}
