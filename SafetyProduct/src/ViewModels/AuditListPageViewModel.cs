/*
 * Loads audit forms from the local repository, sorts them by name and exposes a filtered list to
 * the page. Two switches (all versus favorites, all business units versus the current one) and a
 * throttled search box control the filter. GetAuditForms must run first: it fills the master list,
 * builds the switch-filtered list and starts the search subscription. Refresh awaits the data
 * service and then reloads from the repository. Favorite toggles are sent to the audit service
 * and, when accepted, written back to the repository. Selecting a form first checks the
 * opened-form limit, then loads the form and pushes an AuditPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SafetyProduct.Contracts;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using MvvmHelpers;
using SafetyProduct.Views.UserSettings;
using SafetyProduct.Contracts.Data;
using Prism.Ioc;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.Remote.Services;
using SafetyProduct.Data.Remote.Services.Audit;
using SafetyProduct.Data.Remote.Services.GetAllDataService;

namespace SafetyProduct.ViewModels
{
    public class AuditListPageViewModel : BaseViewModel
    {
        #region Fields
        
        /// <summary>
        /// Each service field is resolved from the application's container in the constructor. The
        /// fields are readonly and start null, so every null check there resolves its service.
        /// </summary>
        private readonly ICurrentUserState _currentUserState;
        private readonly IGetAllData _getAllDataService;
        private readonly IAuditService _auditService;
        private readonly ISettingsManager _settingsManager;

        private string _searchText;
        private bool _isRefreshing;
        private bool _isDisplayAll;
        private bool _isDisplayAllBU;
        private bool _isActiveSwitcher = true;
        private ICommand _closeCommand;
        private ICommand _refreshAuditsCommand;
        private string _emptyStateText = string.Empty;

        /// <summary>
        /// Every loaded form, sorted by name; the switch filters in SetNewListOrder always start
        /// from this list.
        /// </summary>
        private ObservableCollection<BindableAudit> _allAuditForms { get; set; }
        /// <summary>
        /// The switch-filtered list before any search is applied. The throttled search filters this
        /// list, so a search never brings back forms the switches have hidden.
        /// </summary>
        private ObservableCollection<BindableAudit> _filteredForms { get; set; }
        #endregion

        #region Properties

        public ICommand TapOnFavoriteAuditCommand { get; set; }
        public ICommand AuditSelectedCommand { get; set; }
        /// <summary>
        /// Replaced with a new collection rather than changed in place, so each replacement is
        /// followed by a change notification for AuditForms.
        /// </summary>
        public ObservableCollection<BindableAudit> AuditForms { get; set; }
        public ICommand CloseCommand => _closeCommand ??= new Command(async _ => await CloseAsync());
        public ICommand RefreshAuditsCommand => _refreshAuditsCommand ??= new Command(async _ => await ExecuteRefreshAuditCommandAsync());
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }
        /// <summary>
        /// Setting this rebuilds the visible list and the empty-state message straight away.
        /// </summary>
        public bool IsDisplayAll
        {
            get => _isDisplayAll;
            set
            {
                _isDisplayAll = value;
                SetNewListOrder();
                SetEmpryTextInfo();
                RaisePropertyChanged(nameof(_isDisplayAll));
            }
        }
        /// <summary>
        /// Rebuilds the visible list but leaves the empty-state message as it was.
        /// </summary>
        public bool IsDisplayAllBU
        {
            get => _isDisplayAllBU;
            set
            {
                _isDisplayAllBU = value;
                SetNewListOrder();
                RaisePropertyChanged(nameof(_isDisplayAllBU));
                
            }
        }
        public bool IsActiveSwitcher { get => _isActiveSwitcher; set => SetProperty(ref _isActiveSwitcher, value); }
        public string EmptyStateText { get => _emptyStateText; set => SetProperty(ref _emptyStateText, value); }

        #endregion

        #region Constructor
        public AuditListPageViewModel(INavigation navigation) : base(navigation)
        {
            if (_currentUserState == null)
            {
                _currentUserState = ((App)App.Current).Container.Resolve<ICurrentUserState>();
            }
            if (_getAllDataService == null)
            {
                _getAllDataService = ((App)App.Current).Container.Resolve<IGetAllData>();
            }

            if (_auditService == null)
            {
                _auditService = ((App)App.Current).Container.Resolve<IAuditService>();
            }

            if (_settingsManager == null)
            {
                _settingsManager = ((App)App.Current).Container.Resolve<ISettingsManager>();
            }

            // Clears any form left selected in the shared user state when the list opens.
            _currentUserState.CurrentAuditForm = null;

            TapOnFavoriteAuditCommand = new Command<BindableAudit>(async (BindableAudit audit) => await TapOnFavoriteAuditCommandAsync(audit));
            AuditSelectedCommand = new Command<BindableAudit>(async (BindableAudit audit) => await ItemSelectCommandAsync(audit));
        }
        #endregion

        #region Private

        /// <summary>
        /// With no search text, the message depends only on the mode: no available forms in all
        /// mode, no favorites otherwise. With a search, the message is blank when results exist and
        /// becomes the not-found text when none match.
        /// </summary>
        private void SetEmpryTextInfo()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                EmptyStateText = IsDisplayAll ? LocalizationStrings.NoAvailableFormsToDisplay : LocalizationStrings.NoFavoriteForms;

                return;
            }

            if (AuditForms != null &&
                AuditForms.Count > 0)
            {
                EmptyStateText = string.Empty;
            }
            else
            {
                EmptyStateText = LocalizationStrings.NoFormsFound;
            }
        }

        void SubscribeOnSearch()
        {
            // Keeps only SearchText changes and waits until 450 ms pass with no new change. It
            // then filters _filteredForms off the main thread by case-insensitive substring on
            // Name. Typing "fi" then "fire" within 450 ms runs a single search for "fire". Switch
            // drops the result of an older search once a newer one has started. Results are
            // applied on the main thread because they replace a bound collection.
            Observable.FromEventPattern(this, "PropertyChanged")
                               .Where(x => ((PropertyChangedEventArgs)x.EventArgs).PropertyName == nameof(SearchText))
                               .Throttle(TimeSpan.FromMilliseconds(450))
                               .Select(_ => SearchText)
                               .Select(async (string searchText) =>
                               {
                                   // A null search becomes the empty string, and every non-null
                                   // name contains that, so clearing the box shows the whole
                                   // switch-filtered list.
                                   var query = searchText?.ToLowerInvariant() ?? string.Empty;

                                   return await Task<IEnumerable<BindableAudit>>.Run(() => _filteredForms.Where
                                                                                                       (e => e.Name?.ToLowerInvariant().Contains(query) ?? false)).ConfigureAwait(false);
                               })
                               .Switch()
                               .Subscribe(result => Device.BeginInvokeOnMainThread(() => Audit(result)));

            // When this is a real change from the current value, it passes through the pipeline,
            // and after the throttle delay the list is reset to _filteredForms.
            SearchText = string.Empty;
        }


        /// <summary>
        /// Applies a search result as the visible list and updates the empty-state message to
        /// match.
        /// </summary>
        private IEnumerable<BindableAudit> Audit(IEnumerable<BindableAudit> auditCollection)
        {
            AuditForms = new ObservableCollection<BindableAudit>(auditCollection);
            RaisePropertyChanged(nameof(AuditForms));
            SetEmpryTextInfo();
            return AuditForms;
        }

        /// <summary>
        /// IsActiveSwitcher is false while the list is rebuilt. Four cases follow. Both switches on
        /// gives every form. All forms only gives forms assigned to the current business unit. All
        /// units only gives favorites from any unit. Neither gives favorites in the current unit.
        /// </summary>
        void SetNewListOrder()
        {
            IsActiveSwitcher = false;
            RaisePropertyChanged(nameof(IsActiveSwitcher));
            if (_allAuditForms != null)
            {
                if (IsDisplayAll)
                {
                    if (IsDisplayAllBU)
                    {
                        // Here AuditForms is the master collection itself, not a copy.
                        AuditForms = _allAuditForms;
                    }
                    else
                    {
                        var conditionedCollection = _allAuditForms.Where(form => form.AssignedBusinessUnits.Contains(_settingsManager.BusinessUnitId));
                        AuditForms = new ObservableCollection<BindableAudit>(conditionedCollection);
                    }
                }
                else if(IsDisplayAllBU)
                {
                    var conditionedCollection = _allAuditForms.Where(audit => audit.IsFavorite);
                    AuditForms = new ObservableCollection<BindableAudit>(conditionedCollection);
                }
                else
                {
                    var conditionedCollection = _allAuditForms.Where(audit => audit.IsFavorite && audit.AssignedBusinessUnits.Contains(_settingsManager.BusinessUnitId));
                    AuditForms = new ObservableCollection<BindableAudit>(conditionedCollection);
                }

                // Snapshot taken before searching, so later searches start from the switch result,
                // not from an earlier search result.
                _filteredForms = new ObservableCollection<BindableAudit>(AuditForms);
                // Reapplies the current search at once rather than waiting for the throttle. With
                // search "gas", a form named "Gas Check" stays visible.
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    AuditForms = new ObservableCollection<BindableAudit>(AuditForms.Where(form => !string.IsNullOrEmpty(form.Name) &&
                         form.Name.ToLowerInvariant().Contains(SearchText.ToLowerInvariant())));
                }

                RaisePropertyChanged(nameof(AuditForms));
            }
            IsActiveSwitcher = true;
            RaisePropertyChanged(nameof(IsActiveSwitcher));
        }

        /// <summary>
        /// Blocks a new form when the opened count has reached the maximum; 5 opened with a maximum
        /// of 5 shows the limit alert. A null, failed or empty response does not block.
        /// </summary>
        async Task ItemSelectCommandAsync(BindableAudit selectedAuditForm)
        {
            UserDialogs.Instance.ShowLoading(LocalizationStrings.Loading);
            var forms = await _auditService.GetMaxFormsAsync();
            UserDialogs.Instance.HideLoading();

            if (forms != null && 
                forms.IsSuccess && 
                forms.Data != null && 
                forms.Data.OpenedFormsCount >= forms.Data.MaxOpenedForms)
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.LimitNewForms, LocalizationStrings.Warning);

                return;
            }

            if (selectedAuditForm != null)
            {
                // Runs through the busy helper so the form load is marked busy while it runs.
                await TaskExecuteHelper.RunIsBusyTaskAsync(async () => await ShowAuditForm(selectedAuditForm));
            }
        }

        /// <summary>
        /// Rebuilds everything from the repository. A null result only stops the refresh indicator
        /// and leaves the current lists unchanged.
        /// </summary>
        public void GetAuditForms()
        {
            List<AuditForm> auditForms = null;

            auditForms = AuditFormRepository.SharedInstance.GetAllForms();

            if (auditForms == null)
            {
                IsRefreshing = false;
                return;
            }

            // Case-insensitive name order, so "alpha" sorts before "Beta".
            auditForms.Sort((a1, a2) => string.Compare(a1.Name, a2.Name, StringComparison.InvariantCultureIgnoreCase));

            AuditForms = new ObservableCollection<BindableAudit>();

            foreach (var auditForm in auditForms)
            {
                var form = new BindableAudit(auditForm);
                AuditForms.Add(form);
            }

            _allAuditForms = new ObservableCollection<BindableAudit>(AuditForms);

            RaisePropertyChanged(nameof(AuditForms));

            // Order matters. The filter runs first. SetDisplayAllSettings may then switch to all
            // mode, which reruns the filter. The search subscription starts last.
            SetNewListOrder();
            SetDisplayAllSettings();
            SubscribeOnSearch();
        }

        /// <summary>
        /// When none of the loaded forms is a favorite, switches to all mode so the default
        /// favorites view does not open empty.
        /// </summary>
        private void SetDisplayAllSettings()
        {
            var conditionedCollection = _allAuditForms.Where(audit => audit.IsFavorite);
            if (conditionedCollection?.Count() == 0)
            {
                IsDisplayAll = true;
            }

            RaisePropertyChanged(nameof(IsDisplayAll));
        }

        /// <summary>
        /// The repository is read only after the data service call completes, inside one loading
        /// dialog.
        /// </summary>
        public async Task SyncFormsAsync()
        {

            using (UserDialogs.Instance.Loading(LocalizationStrings.InspectionFormsLoading))
            {
               await _getAllDataService.GetAllAuditFormsCompanyDataAsync();
                GetAuditForms();
            }
        }

        /// <summary>
        /// Drives the pull-to-refresh indicator around the sync.
        /// </summary>
        async Task ExecuteRefreshAuditCommandAsync()
        {
            IsRefreshing = true;
            RaisePropertyChanged(nameof(IsRefreshing));
            await SyncFormsAsync();
            IsRefreshing = false;
            RaisePropertyChanged(nameof(IsRefreshing));
        }

        /// <summary>
        /// Works only with a network connection; offline, the user gets an alert and nothing
        /// changes.
        /// </summary>
        async Task TapOnFavoriteAuditCommandAsync(BindableAudit auditForm)
        {
            if (auditForm is not null)
            {
                // Computed before the request, so the value sent and the value stored locally are
                // the same.
                bool newFavoriteState = !auditForm.IsFavorite;

                // Nullable result; only an exact true counts as success, and both false and null
                // lead to the retry alert.
                bool? isSucceded = false;
                if (WebServices.HasNetworkConnection())
                {
                    GetUserDialogService().ShowLoading(LocalizationStrings.Loading);

                    isSucceded = await _auditService.PutNewFavoriteStateAsync(new FavoriteFormModel
                    {
                        FormId = (int)auditForm.ID,
                        IsFavorite = !auditForm.IsFavorite
                    });

                    if (isSucceded == true)
                    {
                        auditForm.IsFavorite = newFavoriteState;
                        // Updates the stored copy as well, so a later reload from the repository
                        // keeps the new favorite state. The whole list is flushed and stored
                        // again.
                        var auditFormsList = AuditFormRepository.SharedInstance.GetAllForms();
                        var form = auditFormsList.FirstOrDefault(f => f.ID == auditForm.ID);
                        if (form is not null)
                        {
                            form.IsFavorite = newFavoriteState;
                            AuditFormRepository.SharedInstance.FlushNewForms();
                            AuditFormRepository.SharedInstance.StoreForms(auditFormsList);
                        }

                        GetUserDialogService().HideLoading();
                    }
                    else
                    {
                        GetUserDialogService().HideLoading();
                        await GetUserDialogService().AlertAsync(LocalizationStrings.SomethingWentWrong,
                                                                LocalizationStrings.TryAgain,
                                                                LocalizationStrings.OK);
                    }

                    // In favorites mode, a form whose target state is not-favorite should leave
                    // the list, so the list is rebuilt from the repository.
                    if (IsDisplayAll == false)
                    {
                        if (newFavoriteState == false)
                        {
                            GetAuditForms();
                        }
                    }
                }
                else
                {
                    await GetUserDialogService().AlertAsync(LocalizationStrings.NoNetworkCheckConnectionWarning,
                                                                LocalizationStrings.NoInternet,
                                                                LocalizationStrings.OK);
                }
            }
        }

        /// <summary>
        /// Clears the saved audit and the current form before leaving.
        /// </summary>
        async Task CloseAsync()
        {
            _currentUserState.ClearSavedAudit();
            _currentUserState.CurrentAuditForm = null;

            // Tries to dismiss a modal page first; if that throws, pops the navigation stack
            // instead.
            try
            {
                await Navigation.PopModalAsync();
            }
            catch
            {
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// When online, the form comes from the audit service and SetChildren is called on it. If
        /// no data comes back, it returns without navigating. Offline, it uses the repository copy.
        /// </summary>
        async Task ShowAuditForm(BindableAudit auditForm)
        {
            using (GetUserDialogService().Loading(LocalizationStrings.Loading))
            {
                try
                {
                    AuditForm form = null;

                    if (WebServices.HasNetworkConnection())
                    {
                        var formResponse = await _auditService.GetAuditFormAsync(auditForm.ID);

                        if (formResponse?.Data is not null)
                        {
                            form = formResponse.Data;
                            form.SetChildren();
                        }

                        if (form is null)
                        {
                            return;
                        }
                    }
                    else
                    {
                        form = AuditFormRepository.SharedInstance.GetForm(auditForm.ID);
                    }

                    var auditPage = new AuditPage(new AuditViewModel(form, Navigation));

                    // The back button is hidden, so leaving the audit page depends on that page's
                    // own controls.
                    NavigationPage.SetHasBackButton(auditPage, false);
                    await Navigation.PushAsync(auditPage);
                }
                catch (Exception ex)
                {
                    await GetUserDialogService().AlertAsync(ex.Message, LocalizationStrings.Error, LocalizationStrings.OK);

                    return;
                }
            }
        }

        /// <summary>
        /// Opens the form held in ReportData only when one is saved and flagged as unsaved;
        /// otherwise it only shows and hides the loading dialog.
        /// </summary>
        public async Task ShowIncopletedAuditForm(AuditForm auditForm)
        {
            using (GetUserDialogService().Loading(LocalizationStrings.Loading))
            {
                try
                {
                    if (ReportData.SharedInstance.SavedAuditForm is not null &&
                        ReportData.SharedInstance.SavedAuditForm.IsThisFormIsUnsaved)
                    {
                        var auditPage = new AuditPage(new AuditViewModel(ReportData.SharedInstance.SavedAuditForm, Navigation));
                        NavigationPage.SetHasBackButton(auditPage, false);
                        await Navigation.PushAsync(auditPage);
                    }
                }
                catch (Exception ex)
                {
                    await GetUserDialogService().AlertAsync(ex.Message, LocalizationStrings.Error, LocalizationStrings.OK);
                }
            }
        }
        #endregion
    }
}
