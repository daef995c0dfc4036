/*
 * Shows an employee list received through navigation, scoped to the user's business unit unless
 * "view all" is on, and filtered by search text against full name and facility name. OnNavigatedTo
 * reads the list, scopes it through SetNewListOrder, and subscribes to SearchText changes,
 * filtering the scoped list on a background task and assigning EmployeesList on the main thread.
 * Toggling IsDisplayAll rescopes the list and re-runs the current search. Selecting an employee
 * fetches their certification record and opens the details page.
 */
namespace SafetyProduct.ViewModels.CertificationManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Contracts.Data;
    using Contracts.Services;
    using Data.WebServices.Response_Objects;
    using Prism.Navigation;
    using Xamarin.Forms;

    public class CertificationEmployeesListPageViewModel : NewBaseViewModel
    {
        private readonly ISettingsManager _settingsManager;
        private readonly ICertificationManagementService _certificationManagementService;
        private readonly ICredentialsFilterService _credentialsFilterService;

        private bool _isOpenedFilter;
        private List<EmployeeResponse> _employeeList;
        private string _searchText;
        private bool _isDisplayAll;
        /// <summary>
        /// The scoped list (all employees or one business unit) that searches run over, not the
        /// search result.
        /// </summary>
        private List<EmployeeResponse> _allEmployeesList = new();        
        private List<EmployeeResponse> _allEmployeesListFiltered = new();
        private string _viewAllText = Resources.LocalizationStrings.ViewMyBU;
        private ICommand _cancelCommand;

        public CertificationEmployeesListPageViewModel(
            INavigationService navigationService,
            ISettingsManager settingsManager,
            ICertificationManagementService certificationManagementService,
            ICredentialsFilterService credentialsFilterService)
            : base(navigationService)
        {
            _settingsManager = settingsManager;
            _certificationManagementService = certificationManagementService;
            _credentialsFilterService = credentialsFilterService;
            FiltersList = _credentialsFilterService.GetFiltersListText();
        }

        public string FiltersList { get; }

        public ICommand EmployeeSelectedCommand => new Command<EmployeeResponse>(OpenEmployeeDetailedView);

        public bool IsOpenedFilter
        {
            get => _isOpenedFilter;
            set => SetProperty(ref _isOpenedFilter, value);
        }

        public List<EmployeeResponse> EmployeesList
        {
            get => _employeeList;
            set => SetProperty(ref _employeeList, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value ?? string.Empty);
        }

        public string ViewAllText
        {
            get => _viewAllText;
            set => SetProperty(ref _viewAllText, value);
        }

        public bool IsDisplayAll
        {
            get => _isDisplayAll;
            set
            {
                // The field is written before SetNewListOrder so that it and the ViewAllText
                // choice read the new value.
                _isDisplayAll = value;
                SetNewListOrder();
                ViewAllText = IsDisplayAll ? Resources.LocalizationStrings.ViewAll : Resources.LocalizationStrings.ViewMyBU;
                SetProperty(ref _isDisplayAll, value);
            }
        }

        public ICommand CancelCommand => _cancelCommand ??
            (_cancelCommand = new Command(async () => await CancelCommandAsync()));

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            // If the "List" parameter is absent or not a List<EmployeeResponse>, the previous list
            // is kept; it starts empty.
            _allEmployeesList = parameters["List"] as List<EmployeeResponse> ?? _allEmployeesList;

            if (_allEmployeesList is not null)
            {
                SetNewListOrder();
            }

            // Throttle waits for 450 ms without a SearchText change, so quickly typing "a" then
            // "ab" triggers one search for "ab". Switch drops the result of an older search still
            // running once a newer one starts.
            Observable
                .FromEventPattern<System.ComponentModel.PropertyChangedEventArgs>(this, nameof(PropertyChanged))
                .Where(x => x.EventArgs.PropertyName == nameof(SearchText))
                .Throttle(TimeSpan.FromMilliseconds(450))
                .Select(_ => SearchText)
                .Select(async searchText =>
                {
                    // Both sides are lowercased, so matching ignores case. An empty query matches
                    // every employee with a non-null name or facility, and one with both null
                    // never matches.
                    var query = searchText?.ToLowerInvariant();

                    return await Task.Run(() =>
                        _allEmployeesListFiltered.Where(e =>
                            (e.FullCombinedName?.ToLowerInvariant().Contains(query) ?? false) ||
                            (e.FacilityName?.ToLowerInvariant().Contains(query) ?? false))).ConfigureAwait(false);
                })
                .Switch()
                .Subscribe(result => Device.BeginInvokeOnMainThread(() => EmployeesList = result.ToList()));

            // _searchText starts as null, so this first assignment is a change and triggers an
            // initial filter pass through the subscription.
            SearchText = string.Empty;
        }

        private void SetNewListOrder()
        {
            if (IsDisplayAll)
            {
                _allEmployeesListFiltered = _allEmployeesList;
            }
            else
            {
                // Keeps only employees whose BusinessUnitId equals the one stored in settings.
                _allEmployeesListFiltered = _allEmployeesList
                    .Where(emp => emp.BusinessUnitId == _settingsManager.BusinessUnitId)
                    .AsParallel()
                    .ToList();
            }

            // The unsearched scoped list is shown at once; a non-empty search then narrows it
            // below.
            EmployeesList = _allEmployeesListFiltered;

            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // dirty hack to update grouped collection on the phone
                var text = string.Copy(SearchText);
                // Clearing and restoring the text raises two changes; the throttle collapses them,
                // so the search re-runs once against the newly scoped list.
                SearchText = string.Empty;
                SearchText = text;
            }
        }

        private async Task CancelCommandAsync()
        {
            await NavigationService.GoBackAsync();
        }

        private async void OpenEmployeeDetailedView(EmployeeResponse param)
        {
            // A null selection asks the service for ID 0.
            var certifiedEmployeeResponse = await _certificationManagementService.GetCertifyEmployeeByIdAsync(param?.ID ?? 0);

            // If the service returns no data, the page stays where it is.
            if (certifiedEmployeeResponse?.Data != null)
            {
                var navigationParam = new NavigationParameters
                {
                    {"CertifiedEmployeeModel", certifiedEmployeeResponse.Data}
                };

                await NavigationService.NavigateAsync<EmployeeCertificationDetailsPageViewModel>(navigationParam);
            }
        }
    }
}
