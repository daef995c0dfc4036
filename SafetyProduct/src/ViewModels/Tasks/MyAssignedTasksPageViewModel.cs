/*
 * Drives a task list page with two lists of tasks: open ones (status filter 0) and all tasks (no
 * status filter). Both lists are filled from the same filtered task service call, sharing the same
 * assigned-by, task type, task id and search filters. Each list is an infinite-scroll collection
 * whose load-more callback fetches the next page while fewer items are held than the server's
 * total. Changing any filter, clearing, searching, or returning from a completed or newly added
 * task reloads page one of both lists. Each reload rebuilds both collections and re-reads the
 * totals. A reassign event removes a task from the open list without reloading.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Data.Remote.Services.Tasks;
using SafetyProduct.Models;
using SafetyProduct.Models.Tasks;
using SafetyProduct.ViewModels.PopupViewModels;

namespace SafetyProduct.ViewModels.Tasks
{
    /// <summary>
    /// represents an observable view model of a MyAssignedTasksPage
    /// </summary>
    public class MyAssignedTasksPageViewModel : NewBaseViewModel
    {
        private readonly IKeyboardService _keyboardService;
        private readonly ITplPopupNavigation _popupService;
        private readonly ITasksService _tasksService;
        private readonly IEventAggregator _eventAgregator;

        /// <summary>
        /// Task types shown in the type picker, with the entry of Id 1 removed and an Id 0 "all"
        /// entry put first; stays null until the type request succeeds.
        /// </summary>
        private List<TaskType> _taskTypesList;
        private TaskType _selectedTaskType;
        private EmployeeResponse _selectedEmployee;

        /// <summary>
        /// Busy flags for the two load-more callbacks; set true on entry and false once a page is
        /// applied or no further page is needed.
        /// </summary>
        private bool _isLoadingMoreOpened;
        private bool _isLoadingMoreAll;

        /// <summary>
        /// Next page to request for each list; the first-load methods reset them to 1 and each
        /// successful fetch advances them by one.
        /// </summary>
        private int _openedPageNumber = 1;
        private int _allPageNumber = 1;
        /// <summary>
        /// True until the first full load finishes; OnNavigatedTo uses it so that the reload check
        /// is not repeated before that first load.
        /// </summary>
        private bool _isThisFirsInit = true;

        #region Constructor

        /// <summary>
        /// initialize a new instance of MyAssignedTasksPageViewModel
        /// </summary>
        public MyAssignedTasksPageViewModel(INavigationService navigationService, ITasksService tasksService, ITplPopupNavigation popupService, IKeyboardService keyboardService, IEventAggregator eventAgregator)
            : base(navigationService)
        {
            _tasksService = tasksService;
            _popupService = popupService;
            _keyboardService = keyboardService;
            _eventAgregator = eventAgregator;

            // Placeholder texts; OnClearAsync restores them when filters are reset.
            TaskTypeText = LocalizationStrings.SelectTaskType;
            AssignedByText = LocalizationStrings.SelectAssignedBy;

            // Each command wraps an async method in a lambda, so the returned task is awaited
            // inside the lambda rather than by Command.
            TapOnAssignedByCommand = new Command(async () =>
            {
                await OnTapOnAssignedByAsync();
            });

            SearchCommand = new Command(async () =>
            {
                await OnSearchAsync();
            });

            TapOnTaskTypeCommand = new Command(async () =>
            {
                await OnTasksTypeAsync();
            });

            ClearCommand = new Command(async () =>
            {
                await OnClearAsync();
            });

            LoadMoreOpenedCommand = new Command(async () =>
            {
                await OnLoadOpenedTaskMoreAsync();
            });

            LoadMoreAllCommand = new Command(async () =>
            {
                await OnLoadAllTaskMoreAsync();
            });


            SelectOneTaskCommand = new Command<TaskApiItemListModel>(async (TaskApiItemListModel task) =>
            {
                await SelectOneTaskAsync(task);
            });

            // Unsubscribing before subscribing leaves exactly one registration of this handler on
            // this aggregator's event.
            _eventAgregator.GetEvent<ReassignTaskEvent>().Unsubscribe(RemoveReassignedTask);
            _eventAgregator.GetEvent<ReassignTaskEvent>().Subscribe(RemoveReassignedTask);

            AddNewTaskCommand = new MvvmHelpers.Commands.AsyncCommand(AddNewTaskCommandExecuteAsync);
        }
        #endregion

        #region Commands

        public ICommand SelectOneTaskCommand { get; }
        public ICommand LoadMoreOpenedCommand { get; }
        public ICommand LoadMoreAllCommand { get; }
        public ICommand TapOnTaskTypeCommand { get; }
        public ICommand TapOnAssignedByCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand ClearCommand { get; }

        private ICommand _addNewTaskCommand;
        public ICommand AddNewTaskCommand
        {
            get => _addNewTaskCommand;
            set => SetProperty(ref _addNewTaskCommand, value);
        }

        #endregion

        #region Public Properties
        #region Collections
        private ObservableCollection<TaskApiItemListModel> _openedTasksList = new ObservableCollection<TaskApiItemListModel>();
        /// <summary>
        /// Gets or sets the value of the OpenedTasklist
        /// </summary>
        public ObservableCollection<TaskApiItemListModel> OpenedTasksList
        {
            get => _openedTasksList;
            set => SetProperty(ref _openedTasksList, value);
        }

        private ObservableCollection<TaskApiItemListModel> _allTasksList = new ObservableCollection<TaskApiItemListModel>();
        /// <summary>
        /// Gets or sets the value of the AllTasksList
        /// </summary>
        public ObservableCollection<TaskApiItemListModel> AllTasksList
        {
            get => _allTasksList;
            set => SetProperty(ref _allTasksList, value);
        }

        private bool _isDisplayAll;
        /// <summary>
        /// Gets or sets the value of the IsDisplayAll
        /// </summary>
        public bool IsDisplayAll
        {
            get => _isDisplayAll;
            set
            {
                SetProperty(ref _isDisplayAll, value);
                // Keeps the empty-state message matched to the list being shown each time the
                // toggle changes.
                EmptyStateLabelText = IsDisplayAll
                    ? LocalizationStrings.NoAllTasks
                    : LocalizationStrings.NoOpenedTasks;
            }
        }

        private int? _totalOpened;
        /// <summary>
        /// Gets or sets the value of the TotalOpened
        /// </summary>
        public int? TotalOpened
        {
            get => _totalOpened;
            set => SetProperty(ref _totalOpened, value);
        }

        private int? _totalAll;
        /// <summary>
        /// Gets or sets the value of the TotalAll
        /// </summary>
        public int? TotalAll
        {
            get => _totalAll;
            set => SetProperty(ref _totalAll, value);
        }

        private string _assignedByText;
        /// <summary>
        /// Gets or sets the value of the AssignedByText
        /// </summary>
        public string AssignedByText
        {
            get => _assignedByText;
            set => SetProperty(ref _assignedByText, value);
        }

        private int? _taskId;
        /// <summary>
        /// Gets or sets the value of the TaskId
        /// </summary>
        public int? TaskId
        {
            get => _taskId;
            set => SetProperty(ref _taskId, value);
        }

        /// <summary>
        /// Gets or sets the value of the IsLoadingMoreOpened
        /// </summary>
        public bool IsLoadingMoreOpened
        {
            get => _isLoadingMoreOpened;
            set => SetProperty(ref _isLoadingMoreOpened, value);
        }

        /// <summary>
        /// Gets or sets the value of the IsLoadingMoreAll
        /// </summary>
        public bool IsLoadingMoreAll
        {
            get => _isLoadingMoreAll;
            set => SetProperty(ref _isLoadingMoreAll, value);
        }

        private string _taskTypeText;
        /// <summary>
        /// Gets or sets the value of the TaskTypeText
        /// </summary>
        public string TaskTypeText
        {
            get => _taskTypeText;
            set => SetProperty(ref _taskTypeText, value);
        }


        private string _emptyStateLabelText;
        /// <summary>
        /// Gets or sets the value of the EmptyStateLabelText
        /// </summary>
        public string EmptyStateLabelText
        {
            get => _emptyStateLabelText;
            set
            {
                SetProperty(ref _emptyStateLabelText, value);
            }
        }

        private int? _totalDownloadedAll;
        public int? TotalDownloadedAll
        {
            get => _totalDownloadedAll;
            set
            {
                SetProperty(ref _totalDownloadedAll, value);
            }
        }

        private int? _totalDownloadedOpened;

        public int? TotalDownloadedOpened
        {
            get => _totalDownloadedOpened;
            set
            {
                SetProperty(ref _totalDownloadedOpened, value);
            }
        }

        private string _searchText = string.Empty;

        /// <summary>
        /// Gets or sets the value of the SearchText
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
        #endregion
        #endregion

        #region Override Methods

        /// <summary>
        /// send or recieve parameters before the page is shown
        /// </summary>
        /// <param name="parameters">navigation parameters</param>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            // && binds tighter than ||, so the reload runs on the first visit, when an IsCompleted
            // parameter is present and true, or when a NewTaskAdded key exists at all, whatever
            // its value.
            if (_isThisFirsInit
                || parameters.TryGetValue("IsCompleted", out bool value)
                    && value
                || parameters.ContainsKey("NewTaskAdded"))
            {
                SearchText = string.Empty;
                // Not awaited, so the task types load alongside the first data load; the picker
                // sees a null list until that request completes.
                LoadTasksTypesAsync();
                await LoadFirtsDataAsync();
                // Cleared only after both lists have loaded, so later navigations go through the
                // parameter checks instead.
                _isThisFirsInit = false;
            }

            base.OnNavigatingTo(parameters);
        }

        /// <summary>
        /// receive the parameters that a task page sends back (completed, reassigned, new task)
        /// </summary>
        /// <param name="parameters">navigation parameters</param>
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            // Re-runs the reload check with the parameters from a page being returned from; before
            // the first load ends this is skipped so OnNavigatingTo is not run twice.
            if (!_isThisFirsInit)
            {
                OnNavigatingTo(parameters);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// reset the filters and reload the data
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>        
        private async Task OnClearAsync()
        {
            // Resets every filter to its empty state so that the following load requests all tasks
            // without an assigned-by, type, id or search restriction.
            TaskTypeText = LocalizationStrings.SelectTaskType;
            AssignedByText = LocalizationStrings.SelectAssignedBy;
            TaskId = null;
            SearchText = string.Empty;
            AllTasksList.Clear();
            OpenedTasksList.Clear();

            // LoadFirtsDataAsync goes through the first-load methods, which set both counters back
            // to 1 before requesting.
            _openedPageNumber = 0;
            _allPageNumber = 0;

            _selectedEmployee = null;
            _selectedTaskType = null;

            await LoadFirtsDataAsync();
        }

        /// <summary>
        /// The <see cref="OnSearchAsync"/>
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task OnSearchAsync()
        {
            await LoadFirtsDataAsync(); ;
        }

        /// <summary>
        /// tap to open Employee list page and manipulates the data
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task OnTapOnAssignedByAsync()
        {
            await PopupNavigation.Instance.PushAsync(
                new DataListViewPage(EListDataType.Employees, null, false)
                , true);

            // MessagingCenter delivers the item picked on the employee list popup; the handler
            // unsubscribes on its first message so that one pick triggers one reload.
            MessagingCenter.Subscribe<ResponseObject>(this,
                "ItemSelected",
                async (obj) =>
                {
                    MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");

                    // A message carrying a non-employee object is ignored, but the subscription
                    // has already been removed, so a later pick needs another tap.
                    var item = obj as EmployeeResponse;
                    if (item != null)
                    {
                        _selectedEmployee = item;
                        AssignedByText = _selectedEmployee.FullName;

                        await LoadFirtsDataAsync();

                    }


                });

        }

        /// <summary>
        /// clear the lists and load the first page of the tasks
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task LoadFirtsDataAsync()
        {
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                // Counters and lists are reset on the main thread because they are bound to the
                // UI; the loaders below also replace both collections.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AllTasksList.Clear();
                    OpenedTasksList.Clear();
                    TotalDownloadedAll = 0;
                    TotalDownloadedOpened = 0;
                    TotalOpened = 0;
                    TotalAll = 0;
                });

                // Both lists load concurrently; the loading dialog stays up until both first pages
                // return, and the using block closes it afterwards.
                await Task.WhenAll(OnLoadOpenedTaskMoreAsync(), OnLoadAllTaskMoreAsync());
                _keyboardService?.DismissKeyboard();
                EmptyStateLabelText = IsDisplayAll
                    ? LocalizationStrings.NoAllTasks
                    : LocalizationStrings.NoOpenedTasks;
            }
        }
        /// <summary>
        /// get the types of tasks
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task LoadTasksTypesAsync()
        {
            var tasksResult = await _tasksService.GetTasksAsync();

            if (tasksResult != null && tasksResult.IsSuccess && tasksResult.Data != null)
            {
                _taskTypesList = tasksResult.Data;
                if (_taskTypesList.Any())
                {
                    // If no type has Id 1, FirstOrDefault returns null and List.Remove(null)
                    // returns false, leaving the list unchanged before the placeholder is
                    // inserted.
                    var taskToRemove = _taskTypesList.FirstOrDefault(task => task.Id == 1);
                    _taskTypesList.Remove(taskToRemove);
                    // The Id 0 entry stands for no type filter: every request maps a selected Id
                    // of 0 to a null TaskTypeId.
                    _taskTypesList.Insert(0, new TaskType() { Id = 0, Name = LocalizationStrings.AllPlaceHolderForSelection });
                }
            }
        }
        /// <summary>
        /// get data all the opened task and load it
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task OnLoadOpenedTaskMoreAsync()
        {
            // A new collection is created on every call, so the previous collection's load-more
            // callback and change handler no longer apply to the list shown on the page.
            OpenedTasksList = new InfiniteScrollCollection<TaskApiItemListModel>()
            {
                OnLoadMore = async () =>
                {
                    IsLoadingMoreOpened = true;
                    var list = new List<TaskApiItemListModel>();

                    // More pages are fetched only while the held count is below the server total;
                    // for example, with TotalRecords 45 and 20 items held, the next page is
                    // requested, and at 45 held the call does nothing.
                    var concidition = TotalOpened != null && OpenedTasksList.Count < TotalOpened;
                    if (concidition)
                    {
                        // A null employee or an unparsable id leaves employeeId at 0, which is
                        // sent as a null AssignedBy, meaning no assigned-by filter.
                        int.TryParse(_selectedEmployee?.EmployeeId, out int employeeId);

                        var allTasksResult = await _tasksService.GetFilteredTasksAsync(new TaskApiFilterModel
                        {
                            Page = _openedPageNumber,
                            AssignedBy = employeeId != 0 ? employeeId : (int?)null,
                            TaskId = TaskId,
                            TaskTypeId = _selectedTaskType?.Id == 0 ? (int?)null : _selectedTaskType?.Id,
                            TaskStatus = 0,
                            SearchText = SearchText
                        });

                        if (allTasksResult?.IsSuccess == true && allTasksResult.Data != null)
                        {
                            // Items and totals are applied on the main thread because the
                            // collection is bound to the view; TotalDownloadedOpened here receives
                            // the page's count until the change handler sets it from the full
                            // count.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                var tasks = allTasksResult.Data?.Values;
                                TotalOpened = allTasksResult.Data.TotalRecords;
                                OpenedTasksList.AddRange(tasks);
                                TotalDownloadedOpened = allTasksResult.Data.Values.Count();
                                IsLoadingMoreOpened = false;
                            });

                            // The counter advances on the calling thread right after the UI update
                            // is queued, so a following load-more asks for the next page.
                            _openedPageNumber += 1;
                        }
                    }
                    else
                    {
                        // When no fetch is needed, or when a fetch fails, the busy flag is cleared
                        // here or stays as it is respectively; on failure the page number does not
                        // advance.
                        IsLoadingMoreOpened = false;
                    }

                    // Do not remove this delay
                    await Task.Delay(100);

                    // Always returns an empty list; the fetched items are added directly through
                    // AddRange above.
                    return list;
                }
            };

            // Page one is loaded into the new collection before the change handler is attached.
            await LoadOpenedDataTaskFirstInitDataAsync();

            OpenedTasksList.CollectionChanged -= OpenedTasksListCollection_CollectionChanged;
            OpenedTasksList.CollectionChanged += OpenedTasksListCollection_CollectionChanged;
        }

        /// <summary>
        /// Keeps TotalDownloadedOpened equal to the open list's item count whenever the collection
        /// raises a change, such as a removal by RemoveReassignedTask.
        /// </summary>
        private void OpenedTasksListCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        Device.BeginInvokeOnMainThread(() =>
        {
            TotalDownloadedOpened = OpenedTasksList?.Count();
        });
        }

        /// <summary>
        /// Same as the open-list handler, but for TotalDownloadedAll and the all-tasks list.
        /// </summary>
        private void AllTasksList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                TotalDownloadedAll = AllTasksList?.Count;
            });
        }

        /// <summary>
        /// get data of all the tasks and load it
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task OnLoadAllTaskMoreAsync()
        {
            // Mirrors the open-list loader with a null TaskStatus, so tasks of every status are
            // requested.
            AllTasksList = new InfiniteScrollCollection<TaskApiItemListModel>()
            {
                OnLoadMore = async () =>
                {
                    IsLoadingMoreAll = true;
                    var list = new List<TaskApiItemListModel>();

                    var concidition = TotalAll != null && AllTasksList.Count < TotalAll;
                    if (concidition)
                    {
                        int.TryParse(_selectedEmployee?.EmployeeId, out int employeeId);

                        var allTasksResult = await _tasksService.GetFilteredTasksAsync(new TaskApiFilterModel
                        {
                            Page = _allPageNumber,
                            AssignedBy = employeeId != 0 ? employeeId : (int?)null,
                            TaskId = TaskId,
                            TaskTypeId = _selectedTaskType?.Id == 0 ? (int?)null : _selectedTaskType?.Id,
                            TaskStatus = null,
                            SearchText = SearchText
                        });

                        if (allTasksResult?.IsSuccess == true && allTasksResult.Data != null)
                        {

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                var tasks = allTasksResult.Data.Values;
                                TotalAll = allTasksResult.Data.TotalRecords;
                                AllTasksList.AddRange(tasks);
                                TotalDownloadedAll = tasks?.Count;
                                // Unlike the open-list loader, the page counter advances inside
                                // the main-thread callback, so it moves only once that callback
                                // has run.
                                _allPageNumber += 1;
                                IsLoadingMoreAll = false;
                            });
                        }

                    }
                    else
                    {
                        IsLoadingMoreAll = false;
                    }

                    // Do not remove this delay
                    await Task.Delay(100);

                    return list;
                }
            };

            // Page one is loaded before the change handler is attached to this new collection.
            await LoadAllDataTaskFirstInitDataAsync();

            // Detaching before attaching keeps one registration even if this method runs again on
            // the same instance.
            AllTasksList.CollectionChanged -= AllTasksList_CollectionChanged;
            AllTasksList.CollectionChanged += AllTasksList_CollectionChanged;

        }
        /// <summary>
        /// The <see cref="LoadOpenedDataTaskFirstInitDataAsync"/>
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task LoadOpenedDataTaskFirstInitDataAsync()
        {
            // Always starts at page 1 regardless of earlier scrolling; after a successful fetch
            // the counter becomes 2 for the first load-more.
            _openedPageNumber = 1;
            int.TryParse(_selectedEmployee?.EmployeeId, out int employeeId);

            var tasksResult = await _tasksService.GetFilteredTasksAsync(new TaskApiFilterModel
            {
                Page = _openedPageNumber,
                AssignedBy = employeeId != 0 ? employeeId : (int?)null,
                TaskId = TaskId,
                TaskTypeId = _selectedTaskType?.Id == 0 ? (int?)null : _selectedTaskType?.Id,
                TaskStatus = 0,
                SearchText = SearchText
            });

            // On a failed or empty response the list keeps whatever it held, which after
            // LoadFirtsDataAsync is nothing, and the page counter stays at 1.
            if (tasksResult != null && tasksResult.IsSuccess && tasksResult.Data != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Cleared again on the main thread just before adding, so the result replaces
                    // any items present when this update runs.
                    OpenedTasksList.Clear();
                    var tasks = tasksResult.Data.Values;
                    TotalOpened = tasksResult.Data.TotalRecords;
                    OpenedTasksList.AddRange(tasks);
                    TotalDownloadedOpened = tasksResult.Data.Values.Count();
                });

                _openedPageNumber += 1;
            }
        }

        private async Task LoadAllDataTaskFirstInitDataAsync()
        {
            // Same first-page load as for the open list, but with no status filter.
            _allPageNumber = 1;
            int.TryParse(_selectedEmployee?.EmployeeId, out int employeeId);

            var tasksResult = await _tasksService.GetFilteredTasksAsync(new TaskApiFilterModel
            {
                Page = _allPageNumber,
                AssignedBy = employeeId != 0 ? employeeId : (int?)null,
                TaskId = TaskId,
                TaskTypeId = _selectedTaskType?.Id == 0 ? (int?)null : _selectedTaskType?.Id,
                TaskStatus = null,
                SearchText = SearchText
            });

            if (tasksResult != null && tasksResult.IsSuccess && tasksResult.Data != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    AllTasksList.Clear();
                    var tasks = tasksResult.Data.Values;
                    TotalAll = tasksResult.Data.TotalRecords;
                    AllTasksList.AddRange(tasks);
                    TotalDownloadedAll = tasks?.Count;
                });

                _allPageNumber += 1;
            }
        }

        /// <summary>
        /// selected the one particular task
        /// </summary>
        /// <param name="task">The <see cref="TaskApiItemListModel"/></param>
        /// <returns>The <see cref="Task"/></returns>
        private async Task SelectOneTaskAsync(TaskApiItemListModel task)
        {
            // Task details open only with a network connection; without one an alert is shown and
            // no navigation happens.
            var hasConection = WebServices.HasNetworkConnection();
            if (hasConection)
            {
                // A null tap argument is ignored silently, with no alert.
                if (task == null)
                {
                    return;
                }
                var navigationParameters = new NavigationParameters
                {
                    { "TaskId", task.Id }
                };

                // Only tasks with TaskTypeId 2 receive a Title parameter, built from the
                // completed-title text and the assigning user's name.
                if (task.TaskTypeId == 2)
                {
                    var title = $"{LocalizationStrings.TaskTitleCompleted} {task.UserAssignedByFullName}";
                    navigationParameters.Add("Title", title);
                }
                await NavigationService.NavigateAsync<ActionTaskPageViewModel>(navigationParameters, null, true);
                return;
            }
            await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);
        }

        /// <summary>
        /// The <see cref="RemoveReassignedTask"/>
        /// </summary>
        /// <param name="taskId">The <see cref="int"/></param>
        private void RemoveReassignedTask(int taskId)
        {
            // Non-positive ids are ignored; only the first matching task is removed and only from
            // the open list, while the all-tasks list and the totals are left unchanged.
            if (taskId > 0)
            {
                var taskReassigned = OpenedTasksList?.FirstOrDefault(task => task.Id == taskId);
                if (taskReassigned != null)
                {
                    OpenedTasksList.Remove(taskReassigned);
                }

            }
        }

        /// <summary>
        /// The <see cref="OnTasksTypeAsync"/>
        /// </summary>
        /// <returns>The <see cref="Task"/></returns>
        private async Task OnTasksTypeAsync()
        {
            // Opens a searchable picker over the cached task types; if they have not loaded yet,
            // the picker receives a null item list.
            var pickerSettings = new PickerConfigurationModel<TaskType>()
            {
                EnableSearch = true,
                Items = _taskTypesList,
                DisplayNameSelector = m => m.Name
            };

            var navParams = new NavigationParameters();
            navParams.Add("TaskType", pickerSettings);
            var data = await _popupService?.GetPopupTaskForResult<PickerPopupPageViewModel<TaskType>, TaskType>(navParams);
            // A dismissed picker returns null, so the previous selection is kept and no reload
            // happens unless a type was selected before.
            _selectedTaskType = data ?? _selectedTaskType;

            if (_selectedTaskType != null)
            {
                TaskTypeText = _selectedTaskType.Name;
                // Any non-null selection reloads both lists, even when the same type is chosen
                // again.
                await LoadFirtsDataAsync();
            }
            else
            {
                // Reached only when nothing has ever been selected, so the placeholder text is
                // restored.
                TaskTypeText = LocalizationStrings.SelectTaskType;
            }
        }

        private async Task AddNewTaskCommandExecuteAsync()
        {
            // Adding a task needs a connection; the new-task page is pushed only when one exists,
            // otherwise a warning alert is shown instead.
            var hasConnection = WebServices.HasNetworkConnection();
            if (hasConnection)
            {
                await NavigationService.NavigateAsync<AddNewTaskPageViewModel>(null, null, true);
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.NoInternet, LocalizationStrings.Warning, LocalizationStrings.OK);
            }
        }
        #endregion


    }
}
