using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Remote.Services.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Helpers.Extentions;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Resources;
using Acr.UserDialogs;
using Prism.Navigation;
using Xamarin.Forms.Internals;
using Xamarin.Forms;
using SafetyProduct.ViewModels.CertificationManagement;

namespace SafetyProduct.ViewModels.Tasks
{
    /// <inheritdoc/>
    public class ActionTaskPageViewModel : NewBaseViewModel
    {
        private readonly ITasksService _tasksService;
        private readonly ISettingsManager _settings;
        private readonly IPhotoHelperService _photoService;
        private readonly ISettingsManager _settingsManager;

        private bool _isElerningVisible = false;

        private SingleTaskModel _model;
        private AssetViewModel _selectedAsset;
        private ObservableCollection<TaskLogModel> _taskLogsCollection;
        private ObservableCollection<FileView> _photosList;

        private bool _isFailTask;
        private bool _isScoreTask;
        private bool _isVisibleFormName;
        private bool _isPreventativeActionTask;
        private bool _isInvestigationTask;
        private bool _isNoneTask;
        private bool _isWitnessTask;
        private bool _isCredentialTask;
        private bool _isDescriptionVisible;
        private bool _isActionButtonsVisible;
        private bool _isCompleteButtonsVisible;
        private bool _isCreatedVisisble;
        private bool _isAssignedByVisible;
        private bool _isAssignedToVisible;
        private bool _isPhotosBlockVisible;
        private bool _isAssignedOnVisible;
        private bool _isVisibleResolutionCompletedBlock;
        private bool _isVisibleLocationAndLocationDetails;

        private string _dateTitle;
        private string _modelTitle;
        private string _header;
        private string _htmlDescription;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionTaskPageViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">navigation service</param>
        /// <param name="tasksService">tasksService</param>
        public ActionTaskPageViewModel(
            INavigationService navigationService,
            ITasksService tasksService,
            ISettingsManager settings,
            IPhotoHelperService photoService,
            ISettingsManager settingsManager)
            : base(navigationService)
        {
            _tasksService = tasksService;
            _settings = settings;
            _photoService = photoService;
            _settingsManager = settingsManager;

            ReassignCommand             = new Command(async () => await OnReassignCommandAsync());
            AddStatusUpdateCommand      = new Command(async () => await OnAddStatusUpdateAsync());
            DeleteLogCommand            = new Command<TaskLogModel>(async (log) => await OnDeleteLogAsync(log));
            CompleteActionCommand       = new Command(async () => await OnCompleteTaskAsync());
            ClickCourseCommand          = new Command(async () => await OnClickCourseAsync());
            ShowFullPhotoCommand        = new Command<FileView>(async (photo) => await OnShowPhotoAsync(photo));
        }

        #region -- Public properties --

        /// <summary>
        /// Gets the command to delete log from list.
        /// </summary>
        public ICommand DeleteLogCommand { get; }

        /// <summary>
        /// Gets the command to reassign task.
        /// </summary>
        public ICommand ReassignCommand { get; }

        /// <summary>
        /// Gets the command to action task.
        /// </summary>
        public ICommand CompleteActionCommand { get; }

        /// <summary>
        /// Gets the command to add status update.
        /// </summary>
        public ICommand AddStatusUpdateCommand { get; }

        /// <summary>
        /// Gets communnad for the course course.
        /// </summary>
        public ICommand ClickCourseCommand { get; }

        /// <summary>
        /// Gets the command to show full photo.
        /// </summary>
        public ICommand ShowFullPhotoCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the view to request the certification management.
        /// </summary>
        public bool IsElerningVisible
        {
            get => _isElerningVisible;
            set => SetProperty(ref _isElerningVisible, value);
        }

        /// <summary>
        /// Gets or sets single task model.
        /// </summary>
        public SingleTaskModel Model
        {
            get => _model;
            set => SetProperty(ref _model, value);
        }

        /// <summary>
        /// Gets or sets selected asset.
        /// </summary>
        public AssetViewModel SelectedAsset
        {
            get => _selectedAsset;
            set => SetProperty(ref _selectedAsset, value);
        }

        /// <summary>
        /// Gets or sets logs collection.
        /// </summary>
        public ObservableCollection<TaskLogModel> TaskLogsCollection
        {
            get => _taskLogsCollection;
            set => SetProperty(ref _taskLogsCollection, value);
        }

        /// <summary>
        /// Gets or sets photos list.
        /// </summary>
        public ObservableCollection<FileView> PhotosList
        {
            get => _photosList;
            set => SetProperty(ref _photosList, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is fail task.
        /// </summary>
        public bool IsFailTask
        {
            get => _isFailTask;
            set => SetProperty(ref _isFailTask, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is score task.
        /// </summary>
        public bool IsScoreTask
        {
            get => _isScoreTask;
            set => SetProperty(ref _isScoreTask, value);
        }

        /// <summary>
        /// Gets a value indicating whether header need to be visible.
        /// </summary>
        public bool IsVisibleFormName
        {
            get => _isVisibleFormName;
            set => SetProperty(ref _isVisibleFormName, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is pervative action task type.
        /// </summary>
        public bool IsPreventativeActionTask
        {
            get => _isPreventativeActionTask;
            set => SetProperty(ref _isPreventativeActionTask, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is investigation task.
        /// </summary>
        public bool IsInvestigationTask
        {
            get => _isInvestigationTask;
            set => SetProperty(ref _isInvestigationTask, value);
        }

        /// <summary>
        ///  Gets or sets a value indicating whether the page is None task.
        /// </summary>
        public bool IsNoneTask
        {
            get => _isNoneTask;
            set => SetProperty(ref _isNoneTask, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is witness task.
        /// </summary>
        public bool IsWitnessTask
        {
            get => _isWitnessTask;
            set => SetProperty(ref _isWitnessTask, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the page is credential task.
        /// </summary>
        public bool IsCredentialTask
        {
            get => _isCredentialTask;
            set => SetProperty(ref _isCredentialTask, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the description is visible.
        /// </summary>
        public bool IsDescriptionVisible
        {
            get => _isDescriptionVisible;
            set => SetProperty(ref _isDescriptionVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether action buttons are visible.
        /// </summary>
        public bool IsActionButtonsVisible
        {
            get => _isActionButtonsVisible;
            set => SetProperty(ref _isActionButtonsVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the complete action buttons are visible.
        /// </summary>
        public bool IsCompleteButtonsVisible
        {
            get => _isCompleteButtonsVisible;
            set => SetProperty(ref _isCompleteButtonsVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the created date visible.
        /// </summary>
        public bool IsCreatedVisisble
        {
            get => _isCreatedVisisble;
            set => SetProperty(ref _isCreatedVisisble, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the assigned by content visible.
        /// </summary>
        public bool IsAssignedByVisible
        {
            get => _isAssignedByVisible;
            set => SetProperty(ref _isAssignedByVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the assigned to content visible.
        /// </summary>
        public bool IsAssignedToVisible
        {
            get => _isAssignedToVisible;
            set => SetProperty(ref _isAssignedToVisible, value);
        }

        /// <summary>
        /// Gets a value indicating whether photos block visible.
        /// </summary>
        public bool IsPhotosBlockVisible
        {
            get => _isPhotosBlockVisible;
            set => SetProperty(ref _isPhotosBlockVisible, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the assigned on content visible.
        /// </summary>
        public bool IsAssignedOnVisible
        {
            get => _isAssignedOnVisible;
            set => SetProperty(ref _isAssignedOnVisible, value);
        }

        /// <summary>
        /// Gets a value indicating whether block for the resolution completed on visible.
        /// </summary>
        public bool IsVisibleResolutionCompletedBlock
        {
            get => _isVisibleResolutionCompletedBlock;
            set => SetProperty(ref _isVisibleResolutionCompletedBlock, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the location and location details are visible.
        /// </summary>
        public bool IsVisibleLocationAndLocationDetails
        {
            get => _isVisibleLocationAndLocationDetails;
            set => SetProperty(ref _isVisibleLocationAndLocationDetails, value);
        }

        /// <summary>
        /// Gets date title.
        /// </summary>
        public string DateTitle
        {
            get => _dateTitle;
            set => SetProperty(ref _dateTitle, value);
        }

        /// <summary>
        /// Gets or sets model title.
        /// </summary>
        public string ModelTitle
        {
            get => _modelTitle;
            set => SetProperty(ref _modelTitle, value);
        }

        /// <summary>
        /// Gets or sets header.
        /// </summary>
        public string Header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        /// <summary>
        /// Gets or sets html description.
        /// </summary>
        public string HtmlDescription
        {
            get => _htmlDescription;
            set => SetProperty(ref _htmlDescription, value);
        }
        #endregion -- Public properties --

        #region -- Overrides --

        /// <inheritdoc/>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // check is navigated back after completing task
            if (parameters.TryGetValue("IsCompleted", out bool isCompleted) && isCompleted)
            {
                var navParams = new NavigationParameters
                {
                    { "IsCompleted", true },
                };
                // The flag is passed on to the page below so a completion reported here also
                // reaches it. The method does not return afterwards, so the TaskId and Title
                // checks below still run.
                await NavigationService.GoBackAsync(navParams);
            }

            if (parameters.TryGetValue("TaskId", out int taskId) && taskId != 0)
            {
                await LoadOneTaskFullDataAsync(taskId);
            }

            // taskId is the value from the TaskId lookup above, or 0 when that key was absent. So
            // the title is applied only when a nonzero TaskId came with it.
            if (parameters.TryGetValue("Title", out string title) && taskId != 0)
            {
                Header = title;
            }

            base.OnNavigatedTo(parameters);
        }
        #endregion -- Overrides --

        #region -- Private helpers --
        /// <summary>
        /// Completing always marks the model as complete before navigating. Routing then depends on
        /// the task type.
        /// </summary>
        private Task OnCompleteTaskAsync() => NavigateToActionsAsync(false, true);

        /// <summary>
        /// Model must already be loaded and IsComplete must hold a value. Casting a null bool?
        /// throws InvalidOperationException. Status update and reassign keep the current completion
        /// state, while the complete command always sends true.
        /// </summary>
        private Task OnAddStatusUpdateAsync() => NavigateToActionsAsync(false, (bool)Model.IsComplete!);

        private Task OnReassignCommandAsync() => NavigateToActionsAsync(true, (bool)Model.IsComplete!);

        private async Task OnShowPhotoAsync(FileView photo)
            => await _photoService.ShowFullPhotoAsync(photo.ImageURL);

        private async Task OnClickCourseAsync()
        {
            // The certificate details page is given the employee model stored in settings, not
            // data from this task.
            var navParams = new NavigationParameters
            {
                {"CertifiedEmployeeModel", _settings.MyCertifiedEmployeeModel},
            };

            await NavigationService.NavigateAsync<EmployeeCertificationDetailsPageViewModel>(navParams);
        }

        private async Task LoadOneTaskFullDataAsync(int taskId)
        {
            if (WebServices.HasNetworkConnection())
            {
                IResponseData<SingleTaskModel> response = default;
                // Loading is skipped when offline, and the user is told that the page works only
                // online.
                using (DialogService.Loading(LocalizationStrings.Loading, null))
                {
                    response = await _tasksService.GetTaskByIdAsync(taskId);

                    // A failed request or missing data leaves the page state unchanged, because
                    // FillInTaskData returns early on null. The loading dialog is disposed when
                    // the using block ends, including when the request throws.
                    FillInTaskData(response?.Data);
                }
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);
            }
        }

        /// <summary>
        /// An unrecognised task type id yields an empty name, so the delete confirmation still
        /// formats without error.
        /// </summary>
        private string GetTaskTypeName => Model.TaskTypeId switch
        {
            (int)ETaskType.OneOffTask => LocalizationStrings.None,
            (int)ETaskType.CAPATask => LocalizationStrings.CAPAHeader,
            (int)ETaskType.FailsFromForms => LocalizationStrings.FailsFromForms,
            (int)ETaskType.FormScore => LocalizationStrings.FormScore,
            (int)ETaskType.Witness => LocalizationStrings.WitnessReport,
            (int)ETaskType.Certificate => LocalizationStrings.Certificate,
            (int)ETaskType.Investigation => LocalizationStrings.Investigation,
            (int)ETaskType.Generic => LocalizationStrings.Generic,
            _ => string.Empty,
        };

        private async Task OnDeleteLogAsync(TaskLogModel model)
        {
            // The command may fire with no bound item, and a null log is ignored.
            if (model == null)
            {
                return;
            }

            var nameType = GetTaskTypeName;
            // The format string receives the localized type name as {0} and the numeric type id as
            // {1}.
            var confirm = await DialogService.ConfirmAsync(string.Format(LocalizationStrings.DeleteQuestionLogMessage, nameType, Model.TaskTypeId));

            if (confirm)
            {
                using (DialogService.Loading(LocalizationStrings.Loading, null))
                {
                    var response = await _tasksService.DeleteTaskUpdateByIdAsync(model.Id);
                    // The entry is removed locally only after the server reports success. On
                    // failure the list is left as it was and no message is shown.
                    if (response.IsSuccess)
                    {
                        _ = TaskLogsCollection.Remove(model);
                    }
                }
            }
        }

        private void FillInTaskData(SingleTaskModel model)
        {
            if (model == null)
            {
                return;
            }

            Model = model;

            // At most one of these flags is true. Generic and unrecognised type ids leave all of
            // them false, and every visibility rule below is derived from them.
            IsFailTask = Model.TaskTypeId == (int)ETaskType.FailsFromForms;
            IsScoreTask = Model.TaskTypeId == (int)ETaskType.FormScore;
            IsPreventativeActionTask = Model.TaskTypeId == (int)ETaskType.CAPATask;
            IsWitnessTask = Model.TaskTypeId == (int)ETaskType.Witness;
            IsInvestigationTask = Model.TaskTypeId == (int)ETaskType.Investigation;
            IsCredentialTask = Model.TaskTypeId == (int)ETaskType.Certificate;
            IsNoneTask = Model.TaskTypeId == (int)ETaskType.OneOffTask;
            
            IsCreatedVisisble = IsCredentialTask || IsWitnessTask || IsInvestigationTask || IsNoneTask;

            IsVisibleFormName = IsFailTask || IsScoreTask;

            IsAssignedOnVisible = IsScoreTask || IsFailTask || IsPreventativeActionTask;
            IsAssignedByVisible = IsScoreTask || IsFailTask || IsPreventativeActionTask;
            IsAssignedToVisible = IsInvestigationTask || IsWitnessTask || IsCredentialTask || IsNoneTask;

            // Photos are shown for form fail, form score, CAPA and Generic tasks, as well as for
            // unrecognised types.
            IsPhotosBlockVisible = !IsWitnessTask && !IsCredentialTask && !IsInvestigationTask && !IsNoneTask;

            // IsComplete is nullable, so the comparisons with true and false exclude null. With a
            // null value the resolution block and both button groups all stay hidden.
            IsVisibleResolutionCompletedBlock = Model.IsComplete == true && (IsWitnessTask || IsNoneTask);

            // The eLearning link needs both the certification management role setting and a
            // certificate task.
            IsElerningVisible = _settings.UserRoles.IsCertificationManagementEnabled && IsCredentialTask;

            // Worked example for a witness task that is not complete: action buttons are hidden
            // because of the witness check, but complete buttons are shown. An investigation or
            // certificate task shows neither group.
            IsActionButtonsVisible = Model.IsComplete == false && !IsWitnessTask && !IsInvestigationTask && !IsCredentialTask;

            IsCompleteButtonsVisible = Model.IsComplete == false && !IsInvestigationTask && !IsCredentialTask;

            // Certificate, witness, investigation and one-off tasks use the short Due label. All
            // other types use DueDate.
            DateTitle = IsCredentialTask || IsWitnessTask || IsInvestigationTask || IsNoneTask ? LocalizationStrings.Due : LocalizationStrings.DueDate;

            SelectedAsset = Model.Asset;
            // The logs collection is replaced only when the model has logs. With null or empty
            // logs the previous collection is kept, and it is null if none was ever set.
            if (Model.TaskLogs != null && Model.TaskLogs.Any())
            {
                TaskLogsCollection = new ObservableCollection<TaskLogModel>(Model.TaskLogs);
                TaskLogsCollection.ForEach(task =>
                {
                    // A delete button appears only on entries whose LogAction equals 1 and that
                    // the signed-in user last updated. UpdatedBy must be non-null for this check.
                    task.IsVisibleDeleteButton = task.LogAction == 1 && task.UpdatedBy.Id == _settingsManager.UsersId;
                });
            }

            // As with the logs, a null or empty image list leaves PhotosList as it was.
            if (Model.Images != null && Model.Images.Any())
            {
                PhotosList = new ObservableCollection<FileView>(Model.Images);
            }

            // This must run after the type flags are set, because the title depends on them.
            SetupTitleHeader();

            IsDescriptionVisible = !IsWitnessTask && !IsInvestigationTask && !IsPreventativeActionTask && !IsFailTask && !IsScoreTask;
            // Location fields are shown only when the task has no asset and is neither a
            // certificate nor a Generic task.
            IsVisibleLocationAndLocationDetails = SelectedAsset == null && !IsCredentialTask && Model.TaskTypeId != (int)ETaskType.Generic;

            // The description is prefixed with its localized label before being converted to HTML
            // for display.
            HtmlDescription = $"{LocalizationStrings.Description}: {Model.Description}".ConvertToHtml();
        }

        private void SetupTitleHeader()
        {
            if (IsPreventativeActionTask)
            {
                ModelTitle = LocalizationStrings.CAPAHeader;
            }
            else if (IsScoreTask)
            {
                // Score tasks are titled from the audit instance id. Fail-from-form tasks fall
                // through to the model's own title.
                ModelTitle = string.Format(LocalizationStrings.FailTaskTitle, Model.AuditInstanceId);
            }
            else
            {
                ModelTitle = Model.Title;
            }
        }

        private async Task NavigateToActionsAsync(bool isReassign, bool IsComleted)
        {
            // The flag is written onto the shared model before the connectivity check, so it stays
            // changed even when the offline alert is shown and no page opens. It is set before the
            // parameters are built so the target page receives the new value.
            Model.IsComplete = IsComleted;

            var navParams = new NavigationParameters
            {
                { "OneTasModel", Model },
            };

            if (WebServices.HasNetworkConnection())
            {
                // Reassign takes priority over the task type. Otherwise witness tasks always go to
                // the witness completion page, both for completing and for status updates, and
                // every other type goes to the status update page.
                if (isReassign)
                {
                    await NavigationService.NavigateAsync<ReassignPageViewModel>(navParams);
                }
                else if (IsWitnessTask)
                {
                    await NavigationService.NavigateAsync<CompleteWitnessTaskPageViewModel>(navParams);
                }
                else
                {
                    await NavigationService.NavigateAsync<AddStatusUpdatePageViewModel>(navParams);
                }
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);
            }
        }
        #endregion -- Private helpers --
    }
}
