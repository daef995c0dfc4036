/*
 * Backs a modal editor for the failure result of one audit question: who it is assigned to or
 * resolved by (employee or contractor), problem and resolution text, due and completed dates, open
 * or resolved status, and photos. An existing AuditFailResult can be passed in, and its fields are
 * copied into bindable properties. View commands then switch status and assignee, pick employees
 * or contractors from a popup list that answers over MessagingCenter, and add or remove photos,
 * uploading at once when online and keeping them locally otherwise. Question and AuditForm must be
 * set before photos are added or the result is saved, since both are read there. Saving validates,
 * builds a fresh AuditFailResult into FailResult, raises Saved and closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Data.Repositories;
using Xamarin.Forms;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.ObjectModel;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Utilities;
using Rg.Plugins.Popup.Services;
using System.Diagnostics.CodeAnalysis;
using Prism.Ioc;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Utilities;
using SafetyProduct.Enums;
using System.IO;
using SafetyProduct.Resources;

namespace SafetyProduct.ViewModels
{
    public class FailResultViewModel : BaseViewModel
    {

        #region Fields & Properties

        /// <summary>
        /// Only assigned by the constructor that takes an AuditFailResult; with the other
        /// constructor it stays null and the null-conditional calls in CancelAsync and SaveAsync
        /// skip dismissing the keyboard.
        /// </summary>
        private readonly IKeyboardService _keyboardService;
        private readonly IPhotoHelperService _photoHelperService;

        private EmployeeResponse _selectedEmployee;
        /// <summary>
        /// Recomputed on every read: today's date with the time stripped, plus seven days. It is
        /// used both when there is no stored due date and in the parameterless constructor.
        /// </summary>
        private DateTime _defaultDueDate => DateTime.Now.AddDays(7).Date;
        private DateTime _defaultCompletedDate => DateTime.Now.Date;
        /// <summary>
        /// Photos added while offline. They have no server ID yet, so CreateFailResultFromDataModel
        /// leaves them out of PhotoIDs and hands them over separately as UnuploadedImageList.
        /// </summary>
        private List<AuditQuestionFailPhotoData> _unuploadedImageList = new List<AuditQuestionFailPhotoData>();

        public string CurrentUserName { get; set; }
        public AuditQuestion Question { get; set; }
        public AuditForm AuditForm { get; set; }
        public AuditFailResult FailResult { get; set; }
        public bool IsFailResolved { get; set; }
        /// <summary>
        /// Raised by AddPhotoToList right after a photo joins Photos, before any upload, so the ID
        /// may still be unset.
        /// </summary>
        public Action<AuditQuestionFailPhotoData> ImageAdded;
        /// <summary>
        /// Raised by SaveAsync after FailResult has been rebuilt and before the modal is popped, so
        /// handlers can read the new FailResult.
        /// </summary>
        public Action<FailResultViewModel> Saved;
        public Action<FailResultViewModel> Canceled;
        public bool IsCompleted => CompletionStatus == CompletionStatus.Resolved;
        /// <summary>
        /// Label above the assignee picker: "assigned to" while open, "by who" once resolved. It is
        /// raised manually by the status setters because the CompletionStatus setter only notifies
        /// for itself.
        /// </summary>
        public string AssignedToText => CompletionStatus == CompletionStatus.Open ? LocalizationStrings.AssignedTo : LocalizationStrings.ByWho;
        /// <summary>
        /// Always false, so in this class every branch guarded by it takes the existing-contractor
        /// path, and the contractor-name text fields of the saved result stay empty.
        /// </summary>
        public bool IsNewContractorSelected => false;
        /// <summary>
        /// Paired by index with CheckedCommands, where 0 is Open and 1 is Resolved. This matches
        /// the index the constructor writes into CompletionStatusSelectedIndex.
        /// </summary>
        public List<string> CompletionStatusTextValues => new List<string> { LocalizationStrings.Open, LocalizationStrings.Resolved };
        public List<ICommand> CheckedCommands => new List<ICommand> { OpenCompletionCommand, ResolvedCompletionCommand };
        /// <summary>
        /// Paired by index with AssignedToCommands, where 0 is Employee and 1 is Contractor, the
        /// same mapping the constructor uses for AssignedToSelectedIndex.
        /// </summary>
        public List<string> AssignedToTextValues => new List<string> { LocalizationStrings.Employee, LocalizationStrings.Contractor };
        public List<ICommand> AssignedToCommands => new List<ICommand> { AssignedToEmployeeCommand, AssignedToContractorCommand };
        /// <summary>
        /// Both choose commands are created lazily on first read and cached in fields declared near
        /// ChooseEmployeeAsync.
        /// </summary>
        public ICommand ChooseEmployeeCommand => _chooseEmployeeCommand ?? (_chooseEmployeeCommand = new Xamarin.Forms.Command(async () => await ChooseEmployeeAsync()));
        public ICommand ChooseContractorCommand => _chooseContractorCommand ?? (_chooseContractorCommand = new Xamarin.Forms.Command(async () => await ChooseContractorAsync()));

        private int _assignedToSelectedIndex;
        public int AssignedToSelectedIndex
        {
            get => _assignedToSelectedIndex;
            set => SetProperty(ref _assignedToSelectedIndex, value);
        }

        private int _completionStatusSelectedIndex;
        public int CompletionStatusSelectedIndex
        {
            get => _completionStatusSelectedIndex;
            set => SetProperty(ref _completionStatusSelectedIndex, value);
        }

        public bool IsResolvedRadioSelected => CompletionStatus == CompletionStatus.Resolved;

        private bool _isAssignedToEmployee = true;
        public bool IsAssignedToEmployee
        {
            get => _isAssignedToEmployee;
            set => SetProperty(ref _isAssignedToEmployee, value);
        }

        private string _problem;
        public string Problem
        {
            get => _problem;
            set => SetProperty(ref _problem, value);
        }

        private string _resolution;
        public string Resolution
        {
            get => _resolution;
            set => SetProperty(ref _resolution, value);
        }

        private DateTime _minimumDate = DateTime.Now.Date;
        public DateTime MinimumDate
        {
            get => _minimumDate;
            set => SetProperty(ref _minimumDate, value);
        }

        private DateTime _completedDate;
        public DateTime CompletedDate
        {
            get => _completedDate;
            set => SetProperty(ref _completedDate, value);
        }

        private DateTime _dueDate;
        public DateTime DueDate
        {
            get => _dueDate;
            set => SetProperty(ref _dueDate, value);
        }

        private ContractorResponse _selectedContractor;
        private List<ContractorResponse> _contractors;

        /// <summary>
        /// Setting a contractor refreshes ContractorInformation. A null value only raises
        /// notifications, and the placeholder at index 0 of Contractors clears the information
        /// text.
        /// </summary>
        public ContractorResponse SelectedContractor
        {
            get => _selectedContractor;
            set
            {
                _selectedContractor = value;
                RaisePropertyChanged(nameof(SelectedContractor));
                RaisePropertyChanged(nameof(IsNewContractorSelected));
                if (value == null)
                    return;
                // Compares against _contractors, so Contractors must have been read first. The
                // constructor does this by calling Contractors before assigning here, and a null
                // value returns above before this line.
                if (value == _contractors.FirstOrDefault() || IsNewContractorSelected)
                {
                    ContractorInformation = string.Empty;
                    return;
                }
                SetContractorInformation();
            }
        }

        /// <summary>
        /// Starts as the localized "select contractor" prompt. It is replaced by the chosen
        /// contractor's name or by a stored new-contractor name.
        /// </summary>
        private string _contractorName = LocalizationStrings.SelectContractor;
        public string ContractorName
        {
            get => _contractorName;
            set => SetProperty(ref _contractorName, value);
        }


        private string _contractorInformation;
        public string ContractorInformation
        {
            get => _contractorInformation;
            set => SetProperty(ref _contractorInformation, value);
        }


        private CompletionStatus _completionStatus = CompletionStatus.Open;
        public CompletionStatus CompletionStatus
        {
            get => _completionStatus;
            set => SetProperty(ref _completionStatus, value);
        }

        ICommand _openCompletionCommand, _resolvedCompletionCommand, _assignedToEmployeeCommand, _assignedToContractorCommand, _addPhotoCommand, _saveCommand, _cancelCommand;

        public ICommand OpenCompletionCommand => _openCompletionCommand ?? (_openCompletionCommand = new Xamarin.Forms.Command(SetAsOpenCompletionStatus));

        public ICommand ResolvedCompletionCommand => _resolvedCompletionCommand ?? (_resolvedCompletionCommand = new Xamarin.Forms.Command(SetAsResolvedCompletionStatus));

        public ICommand AssignedToEmployeeCommand => _assignedToEmployeeCommand ?? (_assignedToEmployeeCommand = new Xamarin.Forms.Command(SetAsAssignedToEmployee));

        public ICommand AssignedToContractorCommand => _assignedToContractorCommand ?? (_assignedToContractorCommand = new Xamarin.Forms.Command(SetAsAssignedToContractor));

        public ICommand AddPhotoCommand => _addPhotoCommand ?? (_addPhotoCommand = new AsyncCommand(ExecuteAddPhotoCommandAsync));
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Xamarin.Forms.Command(async t => await SaveAsync()));
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new Xamarin.Forms.Command(async t => await CancelAsync()));

        private string _employeeName;
        public string EmployeeName
        {
            get => _employeeName;
            set => SetProperty(ref _employeeName, value);
        }

        private bool _canBeEdited;
        public bool CanBeEdited
        {
            get => _canBeEdited;
            set => SetProperty(ref _canBeEdited, value);
        }

        private bool _canBeChangedWithNewStatus;
        public bool CanBeChangedWithNewStatus
        {
            get => _canBeChangedWithNewStatus;
            set => SetProperty(ref _canBeChangedWithNewStatus, value);
        }

        private ObservableCollection<AuditQuestionFailPhotoData> _photos = new ObservableCollection<AuditQuestionFailPhotoData>();
        public ObservableCollection<AuditQuestionFailPhotoData> Photos
        {
            get => _photos;
            set => SetProperty(ref _photos, value);
        }
        /// <summary>
        /// Built lazily on first read: the shared contractor list is copied and a placeholder with
        /// only a Name is put at index 0. Because the placeholder sets no ID, Validate rejects it
        /// through its zero ID.
        /// </summary>
        public List<ContractorResponse> Contractors
        {
            get
            {
                if (_contractors != null)
                    return _contractors;

                _contractors = ReportData.SharedInstance.ContractorList.ToList();
                _contractors.Insert(0, new ContractorResponse
                {
                    Name = LocalizationStrings.SelectContractor
                });

                // Writes the backing field directly, so no change notification is raised and the
                // setter's information logic does not run for the placeholder.
                _selectedContractor = _contractors[0];

                return _contractors;
            }
        }
        #endregion

        #region Public/View Methods
        /// <summary>
        /// Used for a new fail result. Due date is a week ahead, completed date is today, the
        /// employee label shows the select prompt, and everything is editable.
        /// </summary>
        public FailResultViewModel(INavigation navigation) : base(navigation)
        {
            _photoHelperService = (Application.Current as App).Container.Resolve<IPhotoHelperService>();
            DueDate = _defaultDueDate;
            CompletedDate = _defaultCompletedDate;
            EmployeeName = LocalizationStrings.SelectEmployee;
            CanBeChangedWithNewStatus = true;
            CanBeEdited = true;
        }

        /// <summary>
        /// Chains to the basic constructor for its defaults, then overwrites them from the stored
        /// result.
        /// </summary>
        public FailResultViewModel(INavigation navigation, AuditFailResult failResult) : this(navigation)
        {
            if (_keyboardService == null)
                _keyboardService = DependencyService.Get<IKeyboardService>(DependencyFetchTarget.GlobalInstance);
            _photoHelperService = (Application.Current as App).Container.Resolve<IPhotoHelperService>();
            FailResult = failResult;
            IsAssignedToEmployee = failResult.IsAssignedToEmployee;
            Problem = failResult.Problem;
            Resolution = failResult.Resolution;
            // DateTime.MinValue marks a date that was never set; CreateFailResultFromDataModel
            // writes it for the due date of resolved results. Such dates fall back to the
            // defaults.
            DueDate = failResult.DueDate != DateTime.MinValue ? failResult.DueDate : _defaultDueDate;
            CompletedDate = failResult.CompletedDate != DateTime.MinValue ? failResult.CompletedDate : _defaultCompletedDate;
            CompletionStatus = failResult.IsResolved ? CompletionStatus.Resolved : CompletionStatus.Open;
            // Resolved results take their person from the ResolvedBy fields and open ones from the
            // AssignedTo fields. In each case an employee ID wins over a contractor ID, which wins
            // over a free-text new contractor name.
            if (IsCompleted)
            {
                if (failResult.ResolvedByID != null && failResult.ResolvedByID != 0)
                {
                    // EmployeeId is a string, so the numeric ID is turned into text for the match.
                    // If no employee matches, _selectedEmployee and EmployeeName become null.
                    _selectedEmployee = ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == failResult.ResolvedByID.ToString());
                    EmployeeName = _selectedEmployee?.FullName;
                }
                else if (failResult.ResolvedByContractorID != null && failResult.ResolvedByContractorID != 0)
                {
                    var selectedContractor = Contractors.FirstOrDefault(t => t.ID == failResult.ResolvedByContractorID);
                    SelectedContractor = selectedContractor;
                    // Called again after the setter has already filled the information, so it
                    // refreshes even when the match is null and the setter returned early.
                    SetContractorInformation();
                    ContractorName = selectedContractor?.Name;
                }
                else if (!string.IsNullOrEmpty(failResult.NewResolvedContractor))
                {
                    // A free-text contractor has no list entry, so the placeholder is selected
                    // (which clears the information) while its typed name is shown.
                    SelectedContractor = Contractors[0];
                    ContractorName = failResult.NewResolvedContractor;
                }
            }
            else
            {
                if (failResult.AssignedToID != null && failResult.AssignedToID != 0)
                {
                    _selectedEmployee = ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == failResult.AssignedToID.ToString());
                    EmployeeName = _selectedEmployee?.FullName;
                }
                else if (failResult.AssignedToContractorID != null && failResult.AssignedToContractorID != 0)
                {
                    var selectedContractor = Contractors.FirstOrDefault(t => t.ID == failResult.AssignedToContractorID);
                    SelectedContractor = selectedContractor;
                    SetContractorInformation();
                    ContractorName = selectedContractor?.Name;
                }
                else if (!string.IsNullOrEmpty(failResult.NewAssignedContractor))
                {
                    SelectedContractor = Contractors[0];
                    ContractorName = failResult.NewAssignedContractor;
                }
            }
            // Matches the radio order in CompletionStatusTextValues: Open is 0, Resolved is 1.
            CompletionStatusSelectedIndex = CompletionStatus == CompletionStatus.Open ? 0 : 1;
            // The assignee radio index is only changed when some assignee data exists. Otherwise
            // it stays at its default of 0, the Employee option.
            if (!string.IsNullOrEmpty(failResult.AssignedTo) || failResult.AssignedToContractorID > 0 || failResult.ResolvedByContractorID > 0)
                AssignedToSelectedIndex = IsAssignedToEmployee ? 0 : 1;
            // A resolved result tied to a task is locked. For example, IsResolved true with TaskId
            // 5 gives CanBeEdited false, while TaskId 0 or null leaves it editable.
            if (failResult.IsResolved && failResult.TaskId != null && failResult.TaskId != 0)
                CanBeEdited = false;
            else
                CanBeEdited = true;
            // Any nonzero TaskId stops the status from being changed, whether or not the result is
            // resolved.
            CanBeChangedWithNewStatus = failResult.TaskId == null || failResult.TaskId == 0;
        }

        #endregion

        #region Private Methods
        ICommand _chooseEmployeeCommand, _chooseContractorCommand;
        /// <summary>
        /// Applies a popup choice: stores the employee, shows its name and switches the assignee
        /// kind to employee.
        /// </summary>
        void EmployeeSelected(EmployeeResponse employee)
        {
            _selectedEmployee = employee;
            EmployeeName = employee.FullName;
            IsAssignedToEmployee = true;
        }

        /// <summary>
        /// Shows the employee list popup, then listens for one "ItemSelected" message. The handler
        /// unsubscribes on the first message it gets, even if that message is not an employee.
        /// </summary>
        async Task ChooseEmployeeAsync()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees, null, true));
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", obj =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                if (obj is EmployeeResponse employee)
                    EmployeeSelected(employee);
            });
        }

        /// <summary>
        /// Same one-shot popup pattern as ChooseEmployeeAsync, but for contractors and without the
        /// extra list page flag.
        /// </summary>
        async Task ChooseContractorAsync()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Contractors, null));
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", obj =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                if (obj is ContractorResponse contractor)
                {
                    // Writes the backing field and skips the SelectedContractor setter, so no
                    // notification is raised for it. SetContractorInformation still reads the new
                    // value through the getter.
                    _selectedContractor = contractor;
                    ContractorName = contractor.Name;
                    IsAssignedToEmployee = false;
                    SetContractorInformation();
                }
            });
        }

        /// <summary>
        /// Builds three labeled lines (contact name, phone, email). A null contractor gives empty
        /// values after each label.
        /// </summary>
        void SetContractorInformation()
        {
            ContractorInformation = LocalizationStrings.ContactName + " : " + SelectedContractor?.Name + "\n" + LocalizationStrings.Phone + " : " + SelectedContractor?.ContactPhone + "\n" + LocalizationStrings.ContactEmail + " : " + SelectedContractor?.ContactEmail;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one warning:
        /// assignee, new contractor name, problem, then resolution when resolved.
        /// </summary>
        async Task<bool> Validate()
        {
            // The warning uses the same status-based label the view shows above the picker.
            if (IsAssignedToEmployee && _selectedEmployee == null)
            {
                var text = IsCompleted ? LocalizationStrings.ByWho : LocalizationStrings.AssignedTo;
                await ShowErrorAlertAsync(text + " " + LocalizationStrings.IsRequired, LocalizationStrings.Warning);
                return false;
            }
            else if (!IsAssignedToEmployee && (SelectedContractor == null || SelectedContractor.ID == 0))
            {
                var text = IsCompleted ? LocalizationStrings.ByWho : LocalizationStrings.AssignedTo;
                await ShowErrorAlertAsync(text + " " + LocalizationStrings.IsRequired, LocalizationStrings.Warning);
                return false;
            }

            if (!IsAssignedToEmployee && IsNewContractorSelected && string.IsNullOrWhiteSpace(ContractorName))
            {
                await ShowErrorAlertAsync(LocalizationStrings.AssignedToContractorNameIsReq, LocalizationStrings.Warning);
                return false;
            }
            if (string.IsNullOrWhiteSpace(Problem))
            {
                await ShowErrorAlertAsync(LocalizationStrings.ProblemisRequired, LocalizationStrings.Warning);
                return false;
            }

            // Only a resolved result must carry a resolution. Reopening clears it in
            // SetAsOpenCompletionStatus.
            if (IsCompleted && string.IsNullOrWhiteSpace(Resolution))
            {
                await ShowErrorAlertAsync(LocalizationStrings.ResolutionIsReqForResolvedFailTask, LocalizationStrings.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Nothing is raised or closed unless the user confirms; FailResult is left as it was.
        /// </summary>
        async Task CancelAsync()
        {
            _keyboardService?.DismissKeyboard();
            if (await ShowConfirmAsync(LocalizationStrings.AreYouSureCancelFailTask))
            {
                // Raised before the modal is popped, while this page is still on the navigation
                // stack.
                Canceled?.Invoke(this);
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Invalid input keeps the modal open after the warning that Validate has shown.
        /// </summary>
        async Task SaveAsync()
        {
            _keyboardService?.DismissKeyboard();
            if (await Validate())
            {
                CreateFailResultFromDataModel();
                Saved?.Invoke(this);
                await Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Replaces FailResult with a new object rather than changing the one passed in, so a
        /// caller holding the old instance does not see the edits.
        /// </summary>
        void CreateFailResultFromDataModel()
        {
            // Only one date survives per status: a resolved result loses its due date, and an open
            // one gets its completed date reset to today.
            if (IsCompleted) DueDate = DateTime.MinValue;
            else CompletedDate = _defaultCompletedDate;

            // Clears the assignee kind that is not in use, so only one of the employee or
            // contractor IDs can be filled in below.
            if (IsAssignedToEmployee)
                SelectedContractor = null;
            else
                _selectedEmployee = null;

            // Converts the string EmployeeId into an int?. It is null when no employee is
            // selected.
            int? employeeID = _selectedEmployee?.EmployeeId.ToNullableInt();

            // Status decides which group is filled: an open result with employee "12" yields
            // AssignedToID 12 and null Resolved IDs, while a resolved one yields ResolvedByID 12
            // and a null AssignedToID.
            var failResult = new AuditFailResult
            {
                //assigned
                AssignedTo = !IsCompleted && IsNewContractorSelected ? ContractorName : string.Empty,
                AssignedToID = !IsCompleted ? employeeID : null,
                AssignedToContractorID = !IsCompleted && !IsNewContractorSelected ? (int?)SelectedContractor?.ID : null,
                NewAssignedContractor = !IsCompleted && IsNewContractorSelected ? ContractorName : string.Empty,

                //resolved
                ResolvedByContractorID = IsCompleted && !IsNewContractorSelected ? (int?)SelectedContractor?.ID : null,
                ResolvedBy = IsCompleted && IsNewContractorSelected ? ContractorName : string.Empty,
                ResolvedByID = IsCompleted ? employeeID : null,
                NewResolvedContractor = IsCompleted && IsNewContractorSelected ? ContractorName : string.Empty,

                CompletedDate = CompletedDate,
                Problem = Problem,
                CreatedBy = App.SettingsManagerInstance.UserName,
                IsResolved = IsCompleted,
                QuestionID = Question.ID,
                DueDate = DueDate,
                Resolution = Resolution,
                IsAssignedToEmployee = IsAssignedToEmployee,
                PhotoIDs = Photos.Where(p => !_unuploadedImageList.Contains(p)).Select(t => t.ID).ToList(),
                UnuploadedImageList = _unuploadedImageList,
                TaskId = Question.TaskId
            };
            FailResult = failResult;
        }

        /// <summary>
        /// Also stamps CompletedDate with today, replacing any date loaded from the stored result.
        /// </summary>
        void SetAsResolvedCompletionStatus()
        {
            CompletionStatus = CompletionStatus.Resolved;
            CompletedDate = DateTime.Now.Date;
            // These three depend on CompletionStatus but are computed properties, so the view is
            // told about them by hand.
            RaisePropertyChanged(nameof(AssignedToText));
            RaisePropertyChanged(nameof(IsCompleted));
            RaisePropertyChanged(nameof(IsResolvedRadioSelected));
        }

        void SetAsAssignedToEmployee()
        {
            IsAssignedToEmployee = true;
        }

        void SetAsAssignedToContractor()
        {
            IsAssignedToEmployee = false;
        }

        /// <summary>
        /// A resolved result already linked to a task cannot be reopened; the command returns
        /// without changing anything.
        /// </summary>
        void SetAsOpenCompletionStatus()
        {
            if ((Question.TaskId != null && Question.TaskId != 0) && (FailResult != null && FailResult.IsResolved))
                return;

            CompletionStatus = CompletionStatus.Open;
            // Clears the resolution so that an open result is not saved with leftover resolution
            // text.
            Resolution = string.Empty;
            RaisePropertyChanged(nameof(AssignedToText));
            RaisePropertyChanged(nameof(IsCompleted));
            RaisePropertyChanged(nameof(IsResolvedRadioSelected));
        }

        /// <summary>
        /// An empty or null path adds nothing. Otherwise the user is asked for a description before
        /// the photo is created.
        /// </summary>
        async Task AddPhotoToList(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                var imageDescription = await GetImageDescriptionAsync();

                var photo = new AuditQuestionFailPhotoData
                {
                    ImageURI = filePath,
                    AuditID = AuditForm.ID,
                    AuditInstanceID = AuditForm.InstanceID,
                    ImageDescription = imageDescription,
                    AuditFailResultID = Question.ID,
                };

                // The photo is shown and reported through ImageAdded before the upload, so the UI
                // updates even if the upload takes time.
                Photos.Add(photo);
                ImageAdded?.Invoke(photo);

                // When online, the upload runs behind a loading dialog and its result becomes the
                // photo's ID.
                if (WebServices.HasNetworkConnection())
                {
                    using (GetUserDialogService().Loading(LocalizationStrings.UploadingImage))
                        photo.ID = await WebServices.UploadAuditImageAsync(photo);
                }
                else
                {
                    // When offline, the photo is kept for the saved result and also stored through
                    // the repository, which lets LoadImages find it later by question and audit
                    // instance.
                    _unuploadedImageList.Add(photo);
                    AuditImagesRepository.SharedInstance.StorePhotoData(new[] { photo });
                }
            }
        }
        #endregion

        #region Publick Methods
        /// <summary>
        /// Refills Photos for the current fail result, using the server when online and local
        /// storage otherwise.
        /// </summary>
        public async Task LoadImages()
        {
            // When online with no photo IDs there is nothing to fetch, and Photos is left
            // unchanged.
            if (WebServices.HasNetworkConnection() && (FailResult?.PhotoIDs == null || FailResult.PhotoIDs.Count == 0))
                return;

            List<PhotoData> remoteImages;
            using (GetUserDialogService().Loading(LocalizationStrings.GettingPhotosLoading))
            {
                if (WebServices.HasNetworkConnection())
                {
                    remoteImages = await WebServices.GetAuditImagesAsync(FailResult.PhotoIDs);
                }
                else
                {

                    // Offline source one: photos stored for this question and audit instance,
                    // matching how AddPhotoToList stores offline photos.
                    var unuploadedImages = DataAccess.Instance.GetItems<AuditQuestionFailPhotoData>()
                        .Where(data => data.AuditFailResultID == Question.ID && data.AuditInstanceID == AuditForm.InstanceID)
                        .Cast<PhotoData>()
                        .ToList();

                    var allImages = DataAccess.Instance.GetItems<AuditQuestionFailPhotoData>();
                    var localImages = DataAccess.Instance.GetItems<PhotoData>()
                        .Where(p => FailResult?.PhotoIDs?.Contains(p.ID) ?? false);

                    // Offline source two: local fail photos whose RemoteId is among the result's
                    // PhotoIDs. Source three, built above, is plain PhotoData whose ID is in
                    // PhotoIDs.
                    var uploadedLocalImages = allImages.Where(i => FailResult?.PhotoIDs?.Contains(i.RemoteId) ?? false).ToList();

                    // Merges the three offline sources and keeps one copy when two entries share
                    // an ID or an ImageURI.
                    remoteImages = unuploadedImages
                        .Concat(uploadedLocalImages)
                        .Concat(localImages)
                        .Distinct(new LambdaEqualityComparer<PhotoData>((p0, p1) => p0.ID == p1.ID || p0.ImageURI == p1.ImageURI))
                        .ToList();
                }
            }

            // A null fetch result empties the collection. Otherwise each entry is copied into a
            // new fail photo that keeps only AuditID, ID, description and URI.
            if (remoteImages == null)
                Photos = new ObservableCollection<AuditQuestionFailPhotoData>();
            else
                Photos = new ObservableCollection<AuditQuestionFailPhotoData>(remoteImages.Select(t => new AuditQuestionFailPhotoData
                {
                    AuditID = AuditForm.ID,
                    ID = t.ID,
                    ImageDescription = t.ImageDescription,
                    ImageURI = t.ImageURI,
                }));
        }


#pragma warning disable CRR0035 // Record new issue
        /// <summary>
        /// Returns true only if the user confirmed; the file is then deleted and the photo's URI is
        /// removed from every list tracked here.
        /// </summary>
        public async Task<bool> RemoveImage(string imageURL)
#pragma warning restore CRR0035 // Record new issue
        {
#pragma warning disable CRR0035 // Record new issue
            if (await ShowConfirmAsync(LocalizationStrings.PhotoDeleteConfirmation))
#pragma warning restore CRR0035 // Record new issue
            {
#pragma warning disable CRR0035 // Record new issue
                var photoData = Photos.FirstOrDefault(t => t.ImageURI == imageURL);
#pragma warning restore CRR0035 // Record new issue
                // The file is deleted by URI even if no photo in Photos matches it.
                FileHandler.DeleteFile(imageURL);

                // Entries whose file name contains "MyPhoto" stay in Photos and PhotoIDs; for all
                // others the matching photo is removed from both.
                if (!Path.GetFileNameWithoutExtension(imageURL).Contains("MyPhoto") && photoData != null)
                {
                    Photos.Remove(photoData);
                    FailResult?.PhotoIDs?.Remove(photoData.ID);
                }

                // Clears the photo from the unuploaded list of the current FailResult, then from
                // local storage and from this view model's own offline list.
                var unuploadedPhoto = FailResult?.UnuploadedImageList?.FirstOrDefault(i => i.ImageURI == imageURL);
                if (unuploadedPhoto != null)
                    FailResult.UnuploadedImageList.Remove(unuploadedPhoto);
                DataAccess.Instance.DeleteItems(_unuploadedImageList.Where(i => i.ImageURI == imageURL).ToList());
                _unuploadedImageList.RemoveAll(i => i.ImageURI == imageURL);

                return true;
            }

            return false;
        }
        #endregion

        #region Commands
        /// <summary>
        /// Asks the photo service for a picked or captured photo. A null result, such as when
        /// nothing is chosen, adds nothing.
        /// </summary>
        async Task ExecuteAddPhotoCommandAsync()
        {
            var photo = await _photoHelperService.ChooseOrTakeCameraPhotoAsync();
            if (photo == null)
                return;
            await AddPhotoToList(photo.Path);
        }
        #endregion
    }
}
