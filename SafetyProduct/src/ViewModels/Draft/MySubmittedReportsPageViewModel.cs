/*
 * Shows the user's submitted reports, filtered by date range and report type, loaded page by page
 * from ISubmittedReportsService. LoadDataFirstInitDataAsync fetches page 1 and replaces the list.
 * The OnLoadMore callback of the infinite-scroll collection fetches each following page. Both
 * share _pageNumber, Total and the filter properties, so a search or clear restarts paging at page
 * 1. InitDataAsync must run first because it creates the collection both paths write to, and it
 * runs on each navigation to the page. Selecting a report opens its summary in a popup when the
 * setting allows it.
 */
using System;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Data.Remote.Services.SubmittedReports;
using SafetyProduct.Enums;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Resources;
using SafetyProduct.Views.PopupPages;
using Xamarin.Forms.Extended;
using static SafetyProduct.OtherExtensions;
using MvvmHelpers.Commands;

namespace SafetyProduct.ViewModels.Draft
{
    public class MySubmittedReportsPageViewModel : NewBaseViewModel
    {
        #region -- Private helpers --

        private readonly ISubmittedReportsService _submittedReportsService;
        private readonly ISettingsManager _settings;
        /// <summary>
        /// Receives the same pages as MySubmittedReportsCollection: it is cleared on a first-page
        /// load and appended to on each further page.
        /// </summary>
        private InfiniteScrollCollection<SubmittedReportModel> _allModelsList;

        /// <summary>
        /// The next page number to request. A first load sets it to 1 and leaves it at 2, and each
        /// OnLoadMore fetch moves it on by one.
        /// </summary>
        private int _pageNumber = 0;

        #endregion

        #region -- Public properties --

        private int? _total;

        /// <summary>
        /// The server's total record count for the current filter; it stays null until the first
        /// successful response, and OnLoadMore compares against it.
        /// </summary>
        public int? Total
        {
            get { return _total; }
            set
            {
                SetProperty(ref _total, value);
            }
        }

        private int? _totalDownloaded;

        /// <summary>
        /// After a first load this holds the first page's count; once the collection changes, the
        /// CollectionChanged handler replaces it with the full number of items shown.
        /// </summary>
        public int? TotalDownloaded
        {
            get { return _totalDownloaded; }
            set
            {
                SetProperty(ref _totalDownloaded, value);
            }
        }

        private bool _isVisibleEmptyStateLabel = true;
        public bool IsVisibleEmptyStateLabel
        {
            get
            {
                return _isVisibleEmptyStateLabel;
            }
            set
            {
                SetProperty(ref _isVisibleEmptyStateLabel, value);
            }
        }

        private bool _isWorking = false;
        public bool IsWorking
        {
            get { return _isWorking; }
            set
            {
                SetProperty(ref _isWorking, value);
            }
        }

        private DateTime _startDate;
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                SetProperty(ref _startDate, value);
            }
        }

        private DateTime _endDate;
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                SetProperty(ref _endDate, value);
            }
        }

        /// <summary>
        /// Set once, when the view model is created, and not updated afterwards.
        /// </summary>
        private DateTime _maximumStartEndDate = DateTime.Now;
        public DateTime MaximumStartEndDate
        {
            get { return _maximumStartEndDate; }
            set
            {
                SetProperty(ref _maximumStartEndDate, value);
            }
        }

        private ObservableCollection<SubmittedReportModel> _mySubmittedReportsCollection;
        public ObservableCollection<SubmittedReportModel> MySubmittedReportsCollection
        {
            get { return _mySubmittedReportsCollection; }
            set
            {
                SetProperty(ref _mySubmittedReportsCollection, value);
            }
        }

        private List<IncidentType> _typesCollection;
        public List<IncidentType> TypesCollection
        {
            get { return _typesCollection; }
            set
            {
                SetProperty(ref _typesCollection, value);
            }
        }

        private IncidentType _selectedReportTypeItem;
        public IncidentType SelectedReportTypeItem
        {
            get { return _selectedReportTypeItem; }
            set
            {
                SetProperty(ref _selectedReportTypeItem, value);
            }
        }

        #endregion

        #region --Commands--

        ICommand _searchCommand;

        public ICommand SearchCommand =>
            _searchCommand ??= new Command(async () => await OnSearchCommandAsync());

        ICommand _clearCommand;
        
        public ICommand ClearCommand =>
            _clearCommand ??= new Command(async () => await OnClearCommandAsync());

        #endregion

        public MySubmittedReportsPageViewModel(INavigationService navigationService,
            ISubmittedReportsService submittedReportsService,
            ISettingsManager settings) : base(navigationService)
        {
            _submittedReportsService = submittedReportsService;
            _settings = settings;
            _allModelsList = new InfiniteScrollCollection<SubmittedReportModel>();
            // The first entry has a null type code and is the default selection, so the request's
            // TypeId is null until the user picks a specific type.
            TypesCollection = new List<IncidentType>
            {
                new IncidentType(LocalizationStrings.AllPlaceHolderForSelection, null),
                new IncidentType(EnumHelper.ReportTypeEnumerationToName(ReportTypeEnumeration.CloseCall), (int)ReportTypeEnumeration.CloseCall),
                new IncidentType(EnumHelper.ReportTypeEnumerationToName(ReportTypeEnumeration.Incident), (int)ReportTypeEnumeration.Incident),
                new IncidentType(LocalizationStrings.Observation, (int)ReportTypeEnumeration.StopObservation)
            };

            // Must run after TypesCollection is built, because ClearAllData reads
            // TypesCollection[0].
            ClearAllData();
        }

        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            await InitDataAsync();
        }

        #region -- Private helpers --

        /// <summary>
        /// Default filter: the last 60 days up to now, across all report types.
        /// </summary>
        void ClearAllData()
        {
            // Set default values
           StartDate = DateTime.Now.AddDays(-60);
           EndDate = DateTime.Now;
           SelectedReportTypeItem = TypesCollection[0];
        }

        async Task OnClearCommandAsync()
        {
            ClearAllData();

            await LoadDataFirstInitDataAsync();
        }

        async Task OnSearchCommandAsync()
        {
            // Only the date parts are compared, so a start and end on the same day are allowed; if
            // the start is after the end, the search does nothing and shows no message.
            if (StartDate.Date <= EndDate.Date)
            {
                await LoadDataFirstInitDataAsync();
            }
        }

        private async Task InitDataAsync()
        {
            // A new collection is created on each navigation, which drops any items and load-more
            // state from earlier visits.
            MySubmittedReportsCollection = new InfiniteScrollCollection<SubmittedReportModel>()
            {
                OnLoadMore = async () =>
                {
                    // loading more data

                    IsWorking = true;

                    // load the next page
                    List<SubmittedReportModel> submittedReports = new List<SubmittedReportModel>();

                    // A null Total makes the comparison false, so no request is sent before a
                    // first load succeeds. Example: Total 45 with 20 items shown loads the next
                    // page, and Total 0 never loads more.
                    if (Total != 0 && MySubmittedReportsCollection.Count < Total)
                    {
                        IResponseData<PageResult<SubmittedReportModel>> submittedReportsResponse =
                            await _submittedReportsService.GetSubmittetReportsAsync(new SubmittedReportRequest
                            {
                                EndDate = EndDate,
                                StartDate = StartDate,
                                Page = _pageNumber,
                                TypeId = SelectedReportTypeItem.IncidentTypeCode
                            });

                        if (submittedReportsResponse != null && submittedReportsResponse.IsSuccess &&
                            submittedReportsResponse.Data != null)
                        {
                            // The returned list is what the infinite-scroll collection appends,
                            // which is why it is not added to MySubmittedReportsCollection here.
                            submittedReports = submittedReportsResponse.Data.Values;
                            Total = submittedReportsResponse.Data.TotalRecords;

                            submittedReports.ForEach(sds => sds.SelectMyReportCommand =
                                new Command<SubmittedReportModel>(
                                    async (report) => await SelectMyReportCommandAsync(report)));

                            _allModelsList.AddRange(submittedReports);

                            // This check runs before the new page is appended, so it reflects the
                            // count from before this load.
                            IsVisibleEmptyStateLabel = MySubmittedReportsCollection.Count <= 0;
                            // This holds only the page's count until the append fires
                            // CollectionChanged and the handler sets the full count.
                            TotalDownloaded = submittedReports?.Count;
                            _pageNumber += 1;
                        }
                        else
                        {
                            await DialogService.AlertAsync(
                                LocalizationStrings.Info,
                                LocalizationStrings.SomethingWentWrong);

                            await NavigationService.GoBackAsync();
                        }
                    }
                    IsWorking = false;
                   
                    // If no request was made, the empty list is returned and nothing is appended.
                    return submittedReports;
                },
               
            };
            // The first page is loaded before the handler is attached, so its count is set
            // directly in LoadDataFirstInitDataAsync rather than by the handler.
            await LoadDataFirstInitDataAsync();

            // Removing the handler before adding it keeps at most one subscription on this
            // collection instance.
            MySubmittedReportsCollection.CollectionChanged -= MySubmittedReportsCollection_CollectionChanged;
            MySubmittedReportsCollection.CollectionChanged += MySubmittedReportsCollection_CollectionChanged;
        }

        void MySubmittedReportsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TotalDownloaded = MySubmittedReportsCollection?.Count;
        }

        private async Task SelectMyReportCommandAsync(SubmittedReportModel report)
        {
            // Selection does nothing when summaries are disabled in settings; a failed summary
            // fetch is also ignored without an alert.
            if (report != null && _settings.IsSummaryEnabled)
            {
                using (DialogService.Loading(LocalizationStrings.Loading))
                {
                    // load the report summary and show it in a popup
                    var reportSummaryResult = await _submittedReportsService.GetReportSummary(report.Id);
                    if (reportSummaryResult != null && reportSummaryResult.IsSuccess && reportSummaryResult.Data != null)
                    {
                        await PopupNavigation.Instance.PushAsync(new SummaryReviewPopupPage(reportSummaryResult.Data, report.Id));
                    }
                }
            }

        }

        /// <summary>
        /// Used for the initial load, search and clear; it resets paging and replaces both lists
        /// with page 1 of the current filter.
        /// </summary>
        private async Task LoadDataFirstInitDataAsync()
        {
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                IsWorking = true;

                // load the FIRST page as we loading more data, this will increase the pagenumber
                _pageNumber = 1;
                IResponseData<PageResult<SubmittedReportModel>> submittedReportsResponse =
                    await _submittedReportsService.GetSubmittetReportsAsync(new SubmittedReportRequest
                    {
                        EndDate = EndDate,
                        StartDate = StartDate,
                        Page = _pageNumber,
                        TypeId = SelectedReportTypeItem.IncidentTypeCode
                    });

                if (submittedReportsResponse != null && submittedReportsResponse.IsSuccess &&
                    submittedReportsResponse.Data != null)
                {
                    List<SubmittedReportModel> submittedReports = submittedReportsResponse.Data.Values;
                    Total = submittedReportsResponse.Data.TotalRecords;

                    submittedReports.ForEach(sds =>
                        sds.SelectMyReportCommand = new Command<SubmittedReportModel>(
                            async (report) => await SelectMyReportCommandAsync(report)));

                    // Both lists are cleared only after a successful response, so a failed request
                    // leaves the current items in place before going back.
                    _allModelsList.Clear();
                    MySubmittedReportsCollection.Clear();
                    MySubmittedReportsCollection.AddRange(submittedReports);
                    _allModelsList.AddRange(submittedReports);

                    IsVisibleEmptyStateLabel = MySubmittedReportsCollection.Count <= 0;
                    TotalDownloaded = submittedReports?.Count;
                    _pageNumber += 1;
                }
                else
                {
                    await DialogService.AlertAsync(
                        LocalizationStrings.Info,
                        LocalizationStrings.SomethingWentWrong,
                        LocalizationStrings.OK);
                    // A failed first page alerts the user and leaves the page instead of showing
                    // an empty list.
                    await NavigationService.GoBackAsync();
                }

                IsWorking = false;
            }
        }

        #endregion
    }
}
