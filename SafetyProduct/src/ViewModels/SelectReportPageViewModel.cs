/*
 * Backs a menu page whose commands open the report flows, inspections, SDS materials, documents,
 * certifications, settings, data sync and logout. Online-only destinations are checked with
 * WebServices.HasNetworkConnection and show an alert instead when offline. Incognito and emergency
 * modes live on the shared ReportData.SharedInstance, and this view model mirrors them into
 * bindable flags, keeping incognito off while emergency mode is active. Report openers prepare
 * ReportData for the chosen report type, lay any saved in-progress statement over it, then push a
 * modal question page. On navigation the page can receive a saved draft, store it in the current
 * user state and reopen the matching report.
 */
using Acr.UserDialogs;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using SafetyProduct.Contracts.Aoth0;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Logout;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Remote.Services.GetAllDataService;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Remote.Services.SyncDataService;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels.CertificationManagement;
using SafetyProduct.ViewModels.Draft;
using SafetyProduct.ViewModels.Tasks;
using SafetyProduct.ViewModels.UserSettings;
using SafetyProduct.Views.UserSettings;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using LocalizationStrings = SafetyProduct.Resources.LocalizationStrings;
using SDSMaterialsListPageViewModel = SafetyProduct.ViewModels.SDS.SDSMaterialsListPageViewModel;

namespace SafetyProduct.ViewModels
{
    /// <summary>
    /// Implementing IPageLifecycleAware makes Prism call OnAppearing and OnDisappearing as the page
    /// is shown and hidden, in addition to the navigation callbacks overridden below.
    /// </summary>
    public class SelectReportPageViewModel : NewBaseViewModel, IPageLifecycleAware
    {
        private readonly INavigationService _navigationService;
        private readonly IGetAllData _getAllDataService;
        private readonly ISettingsManager _settings;
        private readonly ILegacyCompanyProviderService _legacyCompanyProviderService;
        private readonly ICurrentUserState _currentUserState;
        private readonly ICompanyDataService _companyDataService;
        private readonly IOAuthService _ioAuthService;
        private readonly ILogoutService _logoutService;
        private readonly ICertificationManagementService _certificationManagementService;
        private readonly ISyncDataService _syncDataService;
        /// <summary>
        /// Draft handed in through the "SavedDraft" navigation parameter; it is cleared on every
        /// OnNavigatedTo and passed to each PrepareForNew...Report call. While it is set,
        /// IncidentSavedStateInfoAsync does not offer to resume a saved report.
        /// </summary>
        private ReportDraftViewModel _reportDraftViewModel;

        #region Properties

        /// <summary>
        /// Starts true, and nothing in this class changes it.
        /// </summary>
        private bool _isMyassignedTasksEnabled = true;

        public bool IsMyassignedTasksEnabled
        {
            get => _isMyassignedTasksEnabled;
            set => SetProperty(ref _isMyassignedTasksEnabled, value);
        }

        /// <summary>
        /// Kept in step with IsIncognitoEnabled by OnIncognitoTap and UpdateIncognitoState, which
        /// pick the ON or OFF text.
        /// </summary>
        private string _incognitoText = LocalizationStrings.IncognitoOFF;

        public string IncognitoText
        {
            get => _incognitoText;
            set => SetProperty(ref _incognitoText, value);
        }

        /// <summary>
        /// Setting this runs the OnPropertyChanged override, which copies it to
        /// ReportData.IncognitoMode unless emergency mode is active, in which case it is forced
        /// back to false.
        /// </summary>
        private bool _isIncognitoOn;

        public bool IsIncognitoOn
        {
            get => _isIncognitoOn;
            set => SetProperty(ref _isIncognitoOn, value);
        }

        public bool _isAuditModuleEnabled;

        /// <summary>
        /// Filled from _settings.UserRoles by CheckRoles, like the other module flags below.
        /// </summary>
        public bool IsAuditModuleEnabled
        {
            get => _isAuditModuleEnabled;
            set => SetProperty(ref _isAuditModuleEnabled, value);
        }

        private bool _isCertificationManagementEnabled;

        public bool IsCertificationManagementEnabled
        {
            get => _isCertificationManagementEnabled;
            set => SetProperty(ref _isCertificationManagementEnabled, value);
        }

        private bool _isIncidentEnabled;

        public bool IsIncidentEnabled
        {
            get => _isIncidentEnabled;
            set => SetProperty(ref _isIncidentEnabled, value);
        }

        private bool _isSDSEnabled;

        public bool IsSDSEnabled
        {
            get => _isSDSEnabled;
            set => SetProperty(ref _isSDSEnabled, value);
        }

        private bool _isIncognitoEnabled;

        /// <summary>
        /// Toggle flag flipped by IncognitoTap and refreshed from ReportData by
        /// UpdateIncognitoState; it is separate from IsIncognitoOn, though both end up written to
        /// ReportData.IncognitoMode.
        /// </summary>
        public bool IsIncognitoEnabled
        {
            get => _isIncognitoEnabled;
            set => SetProperty(ref _isIncognitoEnabled, value);
        }

        private bool _isDocumentModuleEnabled;

        public bool IsDocumentModuleEnabled
        {
            get => _isDocumentModuleEnabled;
            set => SetProperty(ref _isDocumentModuleEnabled, value);
        }

        private ICommand _documentCommand;

        /// <summary>
        /// Assigned once in the constructor with an AsyncCommand for the documents page.
        /// </summary>
        public ICommand DocumentCommand
        {
            get => _documentCommand;
            set => SetProperty(ref _documentCommand, value);
        }

        #endregion

        public SelectReportPageViewModel(
            INavigationService navigationService,
            IGetAllData getAllDataService,
            ISettingsManager settings,
            ILegacyCompanyProviderService legacyCompanyProviderService,
            ICurrentUserState currentUserState,
            ICompanyDataService companyDataService,
            IOAuthService ioAuthService,
            ILogoutService logoutService,
            ICertificationManagementService certificationManagementService,
            ISyncDataService syncDataService
            )
            : base(navigationService)
        {
            _settings = settings;
            _legacyCompanyProviderService = legacyCompanyProviderService;
            _getAllDataService = getAllDataService;
            _currentUserState = currentUserState;
            _navigationService = navigationService;
            _companyDataService = companyDataService;
            _ioAuthService = ioAuthService;
            _logoutService = logoutService;
            _certificationManagementService = certificationManagementService;
            _syncDataService = syncDataService;

            // Each command wraps an async lambda in a plain Command; the lambda is async void, so
            // Execute returns at the first await and nothing awaits the rest of the work.
            OpenMyAssignedTasksCommand = new Command(async () =>
           {
               await OnOpenMyAssignedTasksAsync();
           });

            OpenInspectionsCommand = new Command(async () =>
            {
                await OpenFormsAsync();
            });

            OpenIncidentReportCommand = new Command(async () =>
            {
                await OpenIncidentReportAsync();
            });

            OpenCloseCallCommand = new Command(async () =>
            {
                await OpenCloseCallAsync();
            });

            OpenMakeUsBetterCommand = new Command(async () =>
            {
                await OpenMakeUsBetterAsync();
            });

            OpenMyReportsCommand = new Command(async () =>
            {
                await OpenMyReportsCommandAsync();
            });

            OpenEmergencyCommand = new Command(async () =>
            {
                await OpenEmergencyAsync();
            });

            LogoutCommand = new Command(async () =>
            {
                await LogoutAsync();
            });

            OpenCertificationManagementCommand = new Command(async () =>
            {
                await OpenCertificationManagementAsync();
            });

            GoToSettingsCommand = new Command(async () =>
            {
                await GoToSettingsCommandAsync();
            });

            OnSyncDataCommand = new Command(async () =>
            {
                await OnSyncDataCommandAsync();
            });

            OpenSDSCommand = new Command(async () =>
            {
                await OnOpenSDSAsync();
            });

            // AsyncCommand from the community toolkit takes the Task-returning method directly
            // instead of an async lambda.
            DocumentCommand = new AsyncCommand(ExecuteDocumentCommandAsync);

            // The incognito tap is synchronous and only flips local and shared flags.
            IncognitoTap = new Command(OnIncognitoTap);
        }

        #region Commands
        public ICommand OpenMyAssignedTasksCommand { get; }
        public ICommand OpenInspectionsCommand { get; }
        public ICommand OpenIncidentReportCommand { get; }
        public ICommand OpenCloseCallCommand { get; }
        public ICommand OpenMakeUsBetterCommand { get; }
        public ICommand OpenMyReportsCommand { get; }
        public ICommand OpenEmergencyCommand { get; }
        public ICommand LogoutCommand { get; }
        public ICommand OpenCertificationManagementCommand { get; }
        public ICommand GoToSettingsCommand { get; }
        public ICommand OnSyncDataCommand { get; }

        public ICommand OpenSDSCommand { get; }

        public ICommand IncognitoTap { get; }
        /// <summary>
        /// Assigned tasks are only opened online; offline the user gets the OnlyOnlineUse alert and
        /// stays here.
        /// </summary>
        private async Task OnOpenMyAssignedTasksAsync()
        {
            if (WebServices.HasNetworkConnection())
            {
                await NavigationService.NavigateAsync<MyAssignedTasksPageViewModel>();
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);
            }
        }

        /// <summary>
        /// Flips the toggle, writes it to the shared ReportData so report pages see it, then picks
        /// the matching label text.
        /// </summary>
        private void OnIncognitoTap()
        {
            IsIncognitoEnabled = !IsIncognitoEnabled;

            ReportData.SharedInstance.IncognitoMode = IsIncognitoEnabled;
            IncognitoText = IsIncognitoEnabled ? LocalizationStrings.IncognitoON : LocalizationStrings.IncognitoOFF;
        }

        /// <summary>
        /// Online only; the IsMySubmittedReportsEnabled setting chooses between the tabbed draft
        /// page and the plain drafts page.
        /// </summary>
        private async Task OpenMyReportsCommandAsync()
        {
            if (WebServices.HasNetworkConnection())
            {
                if (_settings.IsMySubmittedReportsEnabled)
                {
                    await NavigationService.NavigateAsync<DraftTabPageViewModel>();
                }
                else
                {
                    await NavigationService.NavigateAsync<DraftsPageViewModel>();
                }
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);
            }
        }

        /// <summary>
        /// Copies five module flags from the stored user roles. When the settings or UserRoles are
        /// null, the flags keep their previous values, which start as false. Runs on
        /// OnNavigatingTo, on OnAppearing and after a successful sync.
        /// </summary>
        public void CheckRoles()
        {
            if (_settings != null && _settings.UserRoles != null)
            {
                IsSDSEnabled = _settings.UserRoles.IsSDSEnabled;
                IsIncidentEnabled = _settings.UserRoles.IsIncidentEnabled;
                IsCertificationManagementEnabled = _settings.UserRoles.IsCertificationManagementEnabled;
                IsAuditModuleEnabled = _settings.UserRoles.IsAuditModuleEnabled;
                IsDocumentModuleEnabled = _settings.UserRoles.IsDocumentModuleEnabled;
            }
        }

        /// <summary>
        /// Refreshes the role flags before the page shows, then restores the user's email from the
        /// last login. For example, a non-blank LastLoggedInEmail with an empty UsersEmail copies
        /// the former into the latter; a UsersEmail that is already set is left alone.
        /// </summary>
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            CheckRoles();

            if (!string.IsNullOrWhiteSpace(_settings.LastLoggedInEmail))
            {
                if (string.IsNullOrEmpty(_settings.UsersEmail))
                {
                    _settings.UsersEmail = _settings.LastLoggedInEmail;
                }
            }
        }

        /// <summary>
        /// Maps a report type id to its opener; ids matching none of the three cases, such as SDS,
        /// do nothing.
        /// </summary>
        private async Task NavigationByReportType(int reportTypeId)
        {
            switch (reportTypeId)
            {
                case (int)ReportTypeEnumeration.Incident:
                    await OpenIncidentReportAsync();
                    break;
                case (int)ReportTypeEnumeration.MakeUsBetter:
                    await OpenMakeUsBetterAsync();
                    break;
                case (int)ReportTypeEnumeration.CloseCall:
                    await OpenCloseCallAsync();
                    break;
            }
        }

        /// <summary>
        /// If the current user has an incomplete saved inspection form, asks whether to continue it
        /// or discard it.
        /// </summary>
        public async Task FormsSavedstateInfoAsync()
        {
            //Check if there are Saved forms for fillup
            if (_currentUserState.IncompleteSavedForms != null)
            {
                // Stored on ReportData before the dialog because the prompt text reads the form
                // name from there, and the audit page opened on GoToForm works with the same
                // shared data.
                ReportData.SharedInstance.SavedAuditForm = _currentUserState.IncompleteSavedForms;
                var result =
                    await DialogService
                        .ConfirmAsync(LocalizationStrings.IncompleteInspectionExists + ": \n" + ReportData.SharedInstance.SavedAuditForm.Name,
                        LocalizationStrings.Info,
                        LocalizationStrings.GoToForm,
                        LocalizationStrings.Discard);

                if (result)
                {
                    // Discard clears both the current audit form and the stored saved audit, so
                    // the prompt will not appear again for that form.
                    await NavigationService.NavigateAsync<AuditMasterDetailPageViewModel>(null, true);
                }
                else
                {
                    _currentUserState.CurrentAuditForm = null;
                    _currentUserState.ClearSavedAudit();
                }
            }
        }

        /// <summary>
        /// Offers to resume a saved report only when there is saved report state, its type id is
        /// positive and not SDS, and no draft was handed in through navigation. The saved emergency
        /// and incognito modes are reapplied first, so IsIncognitoOn matches them while the prompt
        /// is shown.
        /// </summary>
        public async Task IncidentSavedStateInfoAsync()
        {
            if (_currentUserState.CurrentReportState != null && _currentUserState.CurredtSavedReportType != (int)ReportTypeEnumeration.SDS && _currentUserState.CurredtSavedReportType > 0 && _reportDraftViewModel == null)
            {
                SetEmergrencyMode(ReportData.SharedInstance.EmergencyMode);
                SetIncognitoMode(ReportData.SharedInstance.IncognitoMode);
                // Enum.Parse accepts the numeric string, so a stored type 3 becomes the enum
                // member with value 3; the name shown in both dialog strings comes from
                // EmergencyHelper-style lookup EnumHelper.ReportTypeEnumerationToName.
                var reportType = (ReportTypeEnumeration)Enum.Parse(typeof(ReportTypeEnumeration), _currentUserState.CurredtSavedReportType.ToString());

                var result = await DialogService.
                    ConfirmAsync(string.Format(LocalizationStrings.IncompleteReportExist, EnumHelper.ReportTypeEnumerationToName(reportType)),
                    LocalizationStrings.Info,
                    string.Format(LocalizationStrings.GoToReport, EnumHelper.ReportTypeEnumerationToName(reportType)),
                    LocalizationStrings.Discard);

                // Resuming dispatches through NavigationByReportType; discarding clears the saved
                // report and turns both modes off so a new report starts clean.
                if (result)
                {
                    await NavigationByReportType(_currentUserState.CurredtSavedReportType);
                }
                else
                {
                    _currentUserState.ClearCurrentReportState();
                    SetIncognitoMode(false);
                    SetEmergrencyMode(false);
                }
            }
        }

        /// <summary>
        /// SDS materials list is only opened online; offline shows the same alert as the other
        /// online-only pages.
        /// </summary>
        private async Task OnOpenSDSAsync()
        {
            if (WebServices.HasNetworkConnection())
            {
                await NavigationService.NavigateAsync<SDSMaterialsListPageViewModel>();
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);

            }
        }

        /// <summary>
        /// Reloads company data online behind a loading dialog that is disposed when the using
        /// block ends, including on the early return. A failed result is reported and stops the
        /// sync only when it carries a FailedResponse; a failure without one carries on.
        /// </summary>
        private async Task OnSyncDataCommandAsync()
        {
            if (WebServices.HasNetworkConnection())
            {
                using (DialogService.Loading(LocalizationStrings.LoadingData))
                {
                    var dataResult = await _getAllDataService.GetAllCompanyDataAsync();

                    if(dataResult.IsSucces == false && dataResult.FailedResponse != null)
                    {
                        await DialogService.AlertAsync(dataResult.FailedResponse.ErrorMessage, LocalizationStrings.Error,  LocalizationStrings.OK);
                        return;
                    }

                    // Role flags are read again because the company data has just been reloaded.
                    CheckRoles();
                    // These four stored keys are removed before the requests below start, so those
                    // requests do not find the values stored by earlier runs.
                    Preferences.Remove("lastTimeRequestForm");
                    Preferences.Remove("lastTimeRequestDeletedForm");
                    Preferences.Remove("lastTimeRequestInactiveForm");
                    Preferences.Remove("SavedFormsKey");
                    // The three requests start together when the list is built; Task.WhenAll waits
                    // for all of them and rethrows if any failed, and the loading dialog stays up
                    // until then.
                    var tasks = new List<Task>
                    {
                        _getAllDataService.GetAllAuditFormsCompanyDataAsync(),
                        _getAllDataService.GetLanguageSettingsAsync(),
                        _syncDataService.SyncSavedFormsAsync()

                    };

                    await Task.WhenAll(tasks);
                }
            }
            else
            {
                // Offline sync shows its own no-internet message rather than the OnlyOnlineUse
                // alert.
                await DialogService.AlertAsync(LocalizationStrings.NotSyncedAppData, LocalizationStrings.NoInternet, LocalizationStrings.OK);
            }
        }

        private async Task GoToSettingsCommandAsync()
        {
            await NavigationService.NavigateAsync<UserSettingsMenuPageViewModel>();
        }

        /// <summary>
        /// All logout and data cleanup is left to the logout service.
        /// </summary>
        private async Task LogoutAsync()
        {
            await _logoutService.LogoutUserAndCleanAllDataAsync();
        }

        /// <summary>
        /// Refreshes the user's own certification model first. Users with the admin, supervisor or
        /// safety role who are online get the dashboard; everyone else, including those users when
        /// offline, gets the detail page for the stored MyCertifiedEmployeeModel, which is the
        /// earlier stored value when offline or when the refresh failed.
        /// </summary>
        private async Task OpenCertificationManagementAsync()
        {
            await GetPersonalCredentialsAsync();

            if (_settings.UserRoles.IsCertificationAdminOrSuperVisorOrSafetyPro && WebServices.HasNetworkConnection())
            {
                await NavigationService.NavigateAsync<CertificationsDashboardPageViewModel>();
            }
            else
            {
                var navParameters = new NavigationParameters();
                navParameters.Add("CertifiedEmployeeModel", _settings.MyCertifiedEmployeeModel);

                await NavigationService.NavigateAsync<EmployeeCertificationDetailsPageViewModel>(navParameters);
            }
        }

        /// <summary>
        /// Online only, behind a loading dialog: loads the users list and then the
        /// self-certification model. The stored model is replaced only when the response succeeded
        /// and has data; offline this does nothing and shows nothing.
        /// </summary>
        private async Task GetPersonalCredentialsAsync()
        {
            if (WebServices.HasNetworkConnection())
            {
                using (DialogService.Loading(LocalizationStrings.Loading))
                {
                    await _companyDataService.GetUsersListAsync();
                    var response = await _certificationManagementService.GetSelfCertificationModelAsync();

                    if (response?.Data != null && response.IsSuccess)
                    {
                        _settings.MyCertifiedEmployeeModel = response.Data;
                    }
                }
            }
        }

        /// <summary>
        /// Three cases. With neither mode on, confirming starts an emergency incident report. With
        /// incognito on, confirming turns incognito off first, since the two modes are kept
        /// exclusive. With emergency already on, nothing happens.
        /// </summary>
        private async Task OpenEmergencyAsync()
        {
            if (!ReportData.SharedInstance.EmergencyMode && !ReportData.SharedInstance.IncognitoMode)
            {
                var result = await DialogService.ConfirmAsync(
                    LocalizationStrings.EmergencyAlertBody,
                    LocalizationStrings.EmergencyHeader,
                    LocalizationStrings.Continue,
                    LocalizationStrings.No
                );

                if (result)
                {
                    // Picker data is started without await, so the question page opens while it is
                    // still loading.
                    _companyDataService.GetFillDataForPickersAsync();
                    SetEmergrencyMode(true);
                    ReportData.SharedInstance.PrepareForNewIncidentReport(_reportDraftViewModel);
                    await PresentQuestionNavigationPageAsync(0);
                }
            }
            else if (!ReportData.SharedInstance.EmergencyMode && ReportData.SharedInstance.IncognitoMode)
            {
                var result = await DialogService.ConfirmAsync(
                    LocalizationStrings.CannotEmergencyAlertIfIncognito,
                    LocalizationStrings.EmergencyHeader,
                    LocalizationStrings.Continue,
                    LocalizationStrings.No
                );

                if (result)
                {
                    // Clearing incognito here updates ReportData and IsIncognitoOn but not
                    // IsIncognitoEnabled or IncognitoText; UpdateIncognitoState brings those back
                    // in line when the page next appears.
                    SetIncognitoMode(false);
                    SetEmergrencyMode(true);
                    ReportData.SharedInstance.PrepareForNewIncidentReport(_reportDraftViewModel);
                    await PresentQuestionNavigationPageAsync(0);
                }
            }
        }

        /// <summary>
        /// Writes the shared flag and mirrors it into IsIncognitoOn. The property change runs
        /// OnPropertyChanged, which calls this method again with the same value; on that second
        /// pass SetProperty sees no change and raises no event, so the cycle stops after one round.
        /// </summary>
        private void SetIncognitoMode(bool isActivaIncognitoMode)
        {
            ReportData.SharedInstance.IncognitoMode = isActivaIncognitoMode;
            IsIncognitoOn = ReportData.SharedInstance.IncognitoMode;
        }

        /// <summary>
        /// Only the shared flag is set; there is no bindable emergency property on this view model.
        /// </summary>
        private void SetEmergrencyMode(bool isEmergencyActivated)
        {
            ReportData.SharedInstance.EmergencyMode = isEmergencyActivated;
        }

        /// <summary>
        /// Opens the inspection page first, then starts the picker data load without awaiting it.
        /// </summary>
        private async Task OpenFormsAsync()
        {
            await NavigationService.NavigateAsync<AuditMasterDetailPageViewModel>(null, true);
            _companyDataService.GetFillDataForPickersAsync();
        }

        /// <summary>
        /// Prepares a fresh incident report and lays any saved in-progress statement over it.
        /// EmergencyMode is left as it is, so a value restored by IncidentSavedStateInfoAsync stays
        /// in force; the close-call and make-us-better openers clear it instead.
        /// </summary>
        private async Task OpenIncidentReportAsync()
        {
            ReportData.SharedInstance.PrepareForNewIncidentReport(_reportDraftViewModel);

            if (_currentUserState.CurrentReportState != null)
            {
                ReportData.SharedInstance.CurrentStatementData = _currentUserState.CurrentReportState;
            }

            await PresentQuestionNavigationPageAsync(0);
            _companyDataService.GetFillDataForPickersAsync();
        }

        /// <summary>
        /// Company settings are loaded behind a loading dialog before the report is prepared; the
        /// dialog closes before the question page is presented.
        /// </summary>
        private async Task OpenCloseCallAsync()
        {
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                await _companyDataService.GetCompanySettingsAsync();
            }

            ReportData.SharedInstance.EmergencyMode = false;
            ReportData.SharedInstance.PrepareForNewCloseCallReport(_reportDraftViewModel);

            if (_currentUserState.CurrentReportState != null)
            {
                ReportData.SharedInstance.CurrentStatementData = _currentUserState.CurrentReportState;
            }

            await PresentQuestionNavigationPageAsync(0);
            _companyDataService.GetFillDataForPickersAsync();
        }

        /// <summary>
        /// Unlike the close-call opener, the tag and settings loads and the report preparation all
        /// run inside the loading dialog. Questions start at AllQuestions index 2 rather than 0.
        /// </summary>
        private async Task OpenMakeUsBetterAsync()
        {
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                ((App)Application.Current).UploadUserAndCompanySettingsInBackgroundThread();
                await _companyDataService.GetObservationTagsAsync();
                await _companyDataService.GetCompanySettingsAsync();

                ReportData.SharedInstance.EmergencyMode = false;
                ReportData.SharedInstance.PrepareForNewMakeUsBetterReport(_reportDraftViewModel);

                if (_currentUserState.CurrentReportState != null)
                {
                    ReportData.SharedInstance.CurrentStatementData = _currentUserState.CurrentReportState;
                }
            }

            await PresentQuestionNavigationPageAsync(2);
            _companyDataService.GetFillDataForPickersAsync();
        }

        /// <summary>
        /// Queues the modal push on the main thread and returns; with no await in the body, the
        /// returned task completes once the work is queued, before the page is pushed.
        /// firstQuestionNum must be a valid index into AllQuestions, otherwise the main-thread
        /// callback throws.
        /// </summary>
        public static async Task PresentQuestionNavigationPageAsync(int firstQuestionNum)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                QuestionObject q = ReportData.SharedInstance.AllQuestions[firstQuestionNum];
                var navPage = new QuestionNavigationPage(q) { shownQuestion = q };
                await Application.Current.MainPage.Navigation.PushModalAsync(navPage);
            });
        }
        #endregion

        /// <summary>
        /// Watches IsIncognitoOn: switching it on while emergency mode is active reverts it and
        /// shows an alert; any other value is copied to ReportData. As an async void override, the
        /// alert is not awaited by whoever raised the change.
        /// </summary>
        protected override async void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(IsIncognitoOn))
            {
                if (IsIncognitoOn && ReportData.SharedInstance.EmergencyMode)
                {
                    // This sets IsIncognitoOn to false, which re-enters this method and takes the
                    // else branch with false.
                    SetIncognitoMode(false);
                    await DialogService.AlertAsync(LocalizationStrings.Error, LocalizationStrings.CannotIncognitoIfEmergencyAlert, LocalizationStrings.Close);
                }
                else
                {
                    SetIncognitoMode(IsIncognitoOn);
                }

            }
        }

        /// <summary>
        /// Clears any previous draft and syncs IsIncognitoOn from the shared state. When a
        /// "SavedDraft" parameter is present, stores the draft's statement data as the current
        /// report and reopens the matching report type. Every exception is caught here, so a
        /// failure leaves the page as it is without a message.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                int reportTypeId = -1;

                _reportDraftViewModel = null;
                // This assignment runs the incognito check in OnPropertyChanged, so a shared
                // incognito flag set during emergency mode is turned off and the alert shown.
                IsIncognitoOn = ReportData.SharedInstance.IncognitoMode;
                if (parameters.ContainsKey("SavedDraft"))
                {
                    using (DialogService.Loading(LocalizationStrings.Loading))
                    {
                        var draftViewModel = parameters.GetValue<ReportDraftViewModel>("SavedDraft");
                        var reportToSave = parameters.GetValue<StatementData>("SavedDraftAsStatementData");
                        var draftId = parameters.GetValue<int>("SavedDraftId");

                        _reportDraftViewModel = draftViewModel;

                        if (reportToSave != null)
                        {
                            _currentUserState?.SaveCurrentReport(reportToSave, draftId);
                        }

                        // TryParse always writes its out argument, so a non-numeric ReportTypeId
                        // gives 0, which is then dispatched.
                        int.TryParse(draftViewModel.ReportTypeId, out reportTypeId);
                    }

                    // Dispatched after the using block, so the loading dialog is gone before the
                    // report page opens.
                    await NavigationByReportType(reportTypeId);
                }

            }
            catch (Exception)
            {

            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Runs each time the page appears, picking up incognito changes made on ReportData
        /// elsewhere and any updated role flags.
        /// </summary>
        public void OnAppearing()
        {
            UpdateIncognitoState();
            CheckRoles();
        }

        /// <summary>
        /// Reads the incognito flag back from the shared ReportData and sets the matching label
        /// text.
        /// </summary>
        public void UpdateIncognitoState()
        {
            IsIncognitoEnabled = ReportData.SharedInstance.IncognitoMode;
            IncognitoText = IsIncognitoEnabled ? LocalizationStrings.IncognitoON : LocalizationStrings.IncognitoOFF;
        }

        /// <summary>
        /// Left empty; it exists to satisfy IPageLifecycleAware.
        /// </summary>
        public void OnDisappearing()
        {
        }

        /// <summary>
        /// Offline, alerts through UserDialogs.Instance directly instead of DialogService and stays
        /// on this page; online, navigates to the legacy documents page.
        /// </summary>
        private async Task ExecuteDocumentCommandAsync()
        {
            if (!WebServices.HasNetworkConnection())
            {
                await UserDialogs.Instance.AlertAsync(
                    LocalizationStrings.DocumentsNoInternet,
                    LocalizationStrings.Info
                );

                return;
            }

            await NavigationService.NavigateAsync<Legacy.ViewModels.DocumentPageViewModel>();
        }
    }
}
