/*
 * Edits the follow-up action for one score item: whether it is assigned to or resolved by an
 * employee or a contractor, how it can be resolved, the resolution, and the due and completed
 * dates. The constructor and ReLoad call SetAllData, which copies the shared ScoreItemFullModel of
 * the OneToFiveItemScoreViewModel into bindable properties. AssignCommand runs Validate, writes
 * the properties back through FillScoreModelWithData, closes the modal and raises
 * AssignFinishEvent. CancelCommand asks for confirmation and then restores the previous score and
 * model held by ScoreSetNumberPageViewModel, and BackCommand only closes the modal. Employees and
 * contractors are picked from a popup list that answers through a one-shot MessagingCenter
 * "ItemSelected" subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Models;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace SafetyProduct.ViewModels.Inspections.Score
{
    public class ActionRequiredPageViewModel : BaseViewModel
    {
        #region Private members
        private OneToFiveItemScoreViewModel _scoreViewModel;
        private EmployeeResponse _selectedEmployee;
        private List<ContractorResponse> _contractors;
        private ScoreSetNumberPageViewModel _scoreSetNumberPage;
        private AuditQuestionViewModel _auditQuestionViewModel;
        private string _actionExplanation;
        private string _scoreExplanation;
        private string _howCanBeResolved;
        private int _assignedToSelectedIndex;
        private int _completionStatusSelectedIndex;
        private ContractorResponse _selectedContractor;
        /// <summary>
        /// Starts as the localized select-employee prompt, so the picker shows a placeholder until
        /// SetAllData or EmployeeSelected puts in a real name.
        /// </summary>
        private string _employeeName = LocalizationStrings.SelectEmployee;
        private string _problem;
        private string _resolution;
        private CompletionStatus _completionStatus = CompletionStatus.Open;
        private DateTime? _completedDate;
        private string _contractorInformation;
        /// <summary>
        /// Defaults to true, but SetAllData overwrites it from the model's ids before the page is
        /// used.
        /// </summary>
        private bool _isAssignedToEmployee = true;
        /// <summary>
        /// A computed property, so the date is taken at each read. If SetAllData runs on the 10th
        /// at 09:00 and the model has no due date, DueDate becomes the 17th at 09:00.
        /// </summary>
        private DateTime _defaultDueDate => DateTime.Now.AddDays(7);
        private DateTime _defaultCompletedDate => DateTime.Now;
        /// <summary>
        /// Set once when the object is created; ReLoad does not move it forward.
        /// </summary>
        private DateTime _minimumDate = DateTime.Now;
        private DateTime? _dueDate = DateTime.Now;
        #endregion
        #region Commands
        private ICommand _assignCommand;
        private ICommand _openCompletionCommand;
        private ICommand _resolvedCompletionCommand;
        private ICommand _chooseEmployeeCommand;
        private ICommand _chooseContractorCommand;
        private ICommand _assignedToEmployeeCommand;
        private ICommand _assignedToContractorCommand;
        private ICommand _cancelCommand;
        private ICommand _backCommand;
        private string _contractorName = LocalizationStrings.SelectContractor;
        #endregion
        #region Actions
        /// <summary>
        /// Raised after the modal is popped, both on a successful assign and on a confirmed cancel;
        /// BackCommand never raises it.
        /// </summary>
        public event Action AssignFinishEvent;
        #endregion
        #region ViewModels
        #endregion

        #region Constructor
        public ActionRequiredPageViewModel(INavigation navigation, OneToFiveItemScoreViewModel scoreViewModel,
            ScoreSetNumberPageViewModel scoreSetNumberPage, AuditQuestionViewModel auditQuestionViewModel) : base(navigation)
        {
            _scoreViewModel = scoreViewModel;
            _scoreSetNumberPage = scoreSetNumberPage;
            _auditQuestionViewModel = auditQuestionViewModel;


            // ScoreExplanation and Problem both come from the model's Problem; ReLoad repeats this
            // same pair of steps.
            ScoreExplanation = _scoreViewModel.ScoreItemFullModel.Problem;

            SetAllData();
        }

        private async Task CancelCommandAsync()
        {
            // Only a confirmed dialog reverts anything. Declining leaves the page open with its
            // edits intact.
            if (await GetUserDialogService().ConfirmAsync(LocalizationStrings.CancelLostQuestion,
                LocalizationStrings.Warning, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                // Looks up the question's score entry whose ID equals the previous ScoreId. If
                // none matches, FirstOrDefault yields null and the ?. operator sets ScoreValue to
                // null.
                _scoreViewModel.ScoreValue =
                    _auditQuestionViewModel.Question.ScoreQuestionsList.FirstOrDefault(q =>
                        q.ID == (_scoreSetNumberPage.PreviousScoreViewModel.ScoreId ?? null))?.ScoreValue;
                    // Reselects the score picker item with the previous id, or null when no item
                    // matches.
                    _scoreSetNumberPage.SelectedScore = _scoreSetNumberPage.ScoreItemsCollection.FirstOrDefault(score =>
                        score.Id == _scoreSetNumberPage.PreviousScoreViewModel.ScoreId);
                    // Puts the previous model back in place, which discards the edits. This page's
                    // properties still hold the values read from the replaced model.
                    _scoreViewModel.ScoreItemFullModel = _scoreSetNumberPage.PreviousScoreViewModel;

                // The pop and the event are queued on the main thread in this order, with a 100 ms
                // pause between them, so listeners run after the modal is gone.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                    await Task.Delay(100);
                    AssignFinishEvent?.Invoke();
                });
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one warning and
        /// returning false. An employee is required when assigning to an employee, HowCanBeResolved
        /// is always required, and a contractor with a nonzero ID is required when assigning to a
        /// contractor. A resolution is required only when the status is Resolved.
        /// </summary>
        private async Task<bool> Validate()
        {
            if (IsAssignedToEmployee && _selectedEmployee == null)
            {
                // The label matches the picker caption: "by who" when Resolved, "assigned to" when
                // Open.
                var assignedString = IsCompleted ? LocalizationStrings.ByWho : LocalizationStrings.AssignedTo;
                await ShowErrorAlertAsync(assignedString + " " + LocalizationStrings.IsRequired, LocalizationStrings.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(HowCanBeResolved))
            {
                await ShowErrorAlertAsync(LocalizationStrings.HowCanResolvedReq, LocalizationStrings.Warning);
                return false;
            }

            if (!IsAssignedToEmployee)
            {
                // The placeholder row that Contractors inserts at index 0 has the default ID of 0,
                // so leaving it selected fails here just like null does.
                if (SelectedContractor == null || SelectedContractor.ID == 0)
                {
                    var assignedString = IsCompleted ? LocalizationStrings.ByWho : LocalizationStrings.AssignedTo;
                    await ShowErrorAlertAsync(assignedString + " " + LocalizationStrings.IsRequired, LocalizationStrings.Warning);
                    return false;
                }
            }

            if (!IsAssignedToEmployee && IsNewContractorSelected && string.IsNullOrWhiteSpace(ContractorName))
            {
                await ShowErrorAlertAsync(LocalizationStrings.AssignedToContractorNameIsReq,
                    LocalizationStrings.Warning);
                return false;
            }

            if (IsCompleted && (string.IsNullOrWhiteSpace(Resolution)))
            {
                await ShowErrorAlertAsync(LocalizationStrings.ResolutionIsRequiredForAssign, LocalizationStrings.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the page without writing to the model and without raising AssignFinishEvent.
        /// </summary>
        private async Task BackCommandAsync()
        {
            await Navigation.PopModalAsync();
        }

        private async Task AssignCommandAsync()
        {
            // The model is only written when validation passes; otherwise the page stays open
            // after the warning.
            if (await Validate())
            {
                FillScoreModelWithData();

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                    await Task.Delay(100);
                    AssignFinishEvent?.Invoke();
                });
            }
        }

        /// <summary>
        /// Clears whichever side was not chosen, so only one of the employee id and the contractor
        /// id gets a value. For example, an Open item assigned to contractor 5 stores
        /// AssignedToContractorId = 5 and AssignedToId = null.
        /// </summary>
        private void FillScoreModelWithData()
        {
            if (IsAssignedToEmployee)
            {
                // Going through the property raises change notifications; the employee side below
                // is cleared on the field only.
                SelectedContractor = null;
            }
            else
            {
                _selectedEmployee = null;
            }

            _scoreViewModel.ScoreItemFullModel.IsResolved = IsCompleted;
            // Open writes only the AssignedTo pair and Resolved writes only the ResolvedBy pair.
            // The pair that is not written keeps whatever it held before.
            if (!IsCompleted)
            {
                // The ?. test turns a missing selection into null rather than an id.
                _scoreViewModel.ScoreItemFullModel.AssignedToContractorId = _selectedContractor?.ID == null ? null :(int?) _selectedContractor.ID;
                _scoreViewModel.ScoreItemFullModel.AssignedToId = _selectedEmployee?.ID == null ? null :(int?) _selectedEmployee.ID;
            }
            else
            {
                _scoreViewModel.ScoreItemFullModel.ResolvedByContractorId = _selectedContractor?.ID == null ? null : (int?) _selectedContractor.ID;
                _scoreViewModel.ScoreItemFullModel.ResolvedById = _selectedEmployee?.ID == null ? null : (int?) _selectedEmployee.ID;
            }

            // These are written whatever the status. DueDate and CompletedDate always hold a value
            // after SetAllData, so an Open item also stores a CompletedDate equal to the load
            // time.
            _scoreViewModel.ScoreItemFullModel.Resolution = Resolution;
            _scoreViewModel.ScoreItemFullModel.StringResponse = HowCanBeResolved;
            _scoreViewModel.ScoreItemFullModel.DueDate = DueDate;
            _scoreViewModel.ScoreItemFullModel.CompletedDate = CompletedDate;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Re-reads everything from the current ScoreItemFullModel, for example after another page
        /// has changed or replaced it.
        /// </summary>
        public void ReLoad()
        {
            ScoreExplanation = _scoreViewModel.ScoreItemFullModel.Problem;
            SetAllData();
        }

        private void SetAllData()
        {
            Problem = _scoreViewModel.ScoreItemFullModel.Problem;

            // A first guess from AssignedToId; the status branches below override it whenever an
            // employee or contractor id is present.
            IsAssignedToEmployee = _scoreViewModel.ScoreItemFullModel.AssignedToId > 0 ? true : false;

            // EmployeeId is a string, so the numeric id is compared through ToString. In the Open
            // case the field starts as null and the branch further down fills it.
            _selectedEmployee = _scoreViewModel.ScoreItemFullModel.IsResolved == true
                ? ReportData.SharedInstance.EmployeeList.FirstOrDefault(t => t.EmployeeId == _scoreViewModel.ScoreItemFullModel.ResolvedById.ToString())
                : null;

            // DateTime.MinValue is treated the same as null, meaning not set, and is replaced by
            // the default date.
            DueDate = _scoreViewModel.ScoreItemFullModel.DueDate != null && _scoreViewModel.ScoreItemFullModel.DueDate != DateTime.MinValue
                ? _scoreViewModel.ScoreItemFullModel.DueDate 
                : new DateTime?(_defaultDueDate);

            CompletedDate = (_scoreViewModel.ScoreItemFullModel.CompletedDate != null && _scoreViewModel.ScoreItemFullModel.CompletedDate != DateTime.MinValue)
                ? _scoreViewModel.ScoreItemFullModel.CompletedDate
                : new DateTime?(_defaultCompletedDate);

            // A null IsResolved counts as Open.
            if (_scoreViewModel.ScoreItemFullModel.IsResolved != null)
                CompletionStatus = _scoreViewModel.ScoreItemFullModel.IsResolved.Value ? CompletionStatus.Resolved : CompletionStatus.Open;
            else
                CompletionStatus = CompletionStatus.Open;

            // Resolved items read the ResolvedBy ids and Open items read the AssignedTo ids. In
            // both cases the employee id wins over the contractor id when both are set. If neither
            // id is set, IsAssignedToEmployee keeps the value from the first guess above.
            if (IsCompleted)
            {
                if (_scoreViewModel.ScoreItemFullModel.ResolvedById != null)
                {
                    _selectedEmployee =
                        ReportData.SharedInstance.EmployeeList.FirstOrDefault(t =>
                            t.EmployeeId == _scoreViewModel.ScoreItemFullModel.ResolvedById.ToString());
                    // An id that matches no loaded employee falls back to the placeholder prompt,
                    // while _selectedEmployee stays null and so fails validation.
                    if (_selectedEmployee != null)
                        EmployeeName = _selectedEmployee.FullName;
                    else
                        EmployeeName = LocalizationStrings.SelectEmployee;

                    IsAssignedToEmployee = true;
                }
                else if(_scoreViewModel.ScoreItemFullModel.ResolvedByContractorId != null)
                {
                    // The first read of Contractors builds the list and points _selectedContractor
                    // at the placeholder, and the assignment below then overwrites it. When no
                    // contractor matches, both SelectedContractor and ContractorName become null.
                    var contractor = Contractors.FirstOrDefault(t =>
                        t.ID == _scoreViewModel.ScoreItemFullModel.ResolvedByContractorId);
                    SelectedContractor = contractor;
                    ContractorName = contractor?.Name;
                    IsAssignedToEmployee = false;
                }
            }
            else
            {
                if (_scoreViewModel.ScoreItemFullModel.AssignedToId != null)
                {
                    _selectedEmployee =
                        ReportData.SharedInstance.EmployeeList.FirstOrDefault(t =>
                            t.EmployeeId == _scoreViewModel.ScoreItemFullModel.AssignedToId.ToString());

                    if (_selectedEmployee != null)
                        EmployeeName = _selectedEmployee.FullName;
                    else
                        EmployeeName = LocalizationStrings.SelectEmployee;

                    IsAssignedToEmployee = true;
                }
                else if (_scoreViewModel.ScoreItemFullModel.AssignedToContractorId != null)
                {
                    var contractor = Contractors.FirstOrDefault(t => t.ID == _scoreViewModel.ScoreItemFullModel.AssignedToContractorId);
                    SelectedContractor = contractor;
                    ContractorName = contractor?.Name;
                    IsAssignedToEmployee = false;
                }
            }

            // Index 0 is Open and 1 is Resolved, matching the order of CompletionStatusTextValues
            // and CheckedCommands.
            CompletionStatusSelectedIndex = (CompletionStatus == CompletionStatus.Open) ? 0 : 1;

            // Index 0 is Employee and 1 is Contractor, as in AssignedToTextValues. When none of
            // these three ids is set, the index keeps its previous value, which is 0 on first
            // load.
            if (_scoreViewModel.ScoreItemFullModel?.AssignedToContractorId != null ||
                _scoreViewModel.ScoreItemFullModel?.AssignedToId != null ||
                _scoreViewModel.ScoreItemFullModel?.ResolvedByContractorId != null)
                AssignedToSelectedIndex = IsAssignedToEmployee ? 0 : 1;

            HowCanBeResolved = _scoreViewModel.ScoreItemFullModel.StringResponse;
            Resolution = _scoreViewModel.ScoreItemFullModel.Resolution;

            // Runs last so that it reads the SelectedContractor chosen above.
            SetContractorInformation();
        }

        /// <summary>
        /// Subscribes only after the popup has been pushed. The handler unsubscribes on the first
        /// "ItemSelected" message of any type, so a message that is not an EmployeeResponse also
        /// ends the listening without changing the selection.
        /// </summary>
        private async Task ChooseEmployeeAsync()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees, null, true));
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) => {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                var selectedEmployeeObj = obj as EmployeeResponse;
                if (selectedEmployeeObj != null)
                {
                    EmployeeSelected(selectedEmployeeObj);
                }
            });
        }
        /// <summary>
        /// Produces three lines of the form "label : value". A null contractor leaves each value
        /// empty.
        /// </summary>
        private void SetContractorInformation()
        {
            ContractorInformation = LocalizationStrings.ContactName + " : " + SelectedContractor?.Name +  "\n" + LocalizationStrings.Phone + " : " + SelectedContractor?.ContactPhone + "\n"+LocalizationStrings.ContactEmail + " : " + (SelectedContractor?.ContactEmail);
        }

        public bool IsNewContractorSelected => false;
        /// <summary>
        /// Does not change IsAssignedToEmployee; the employee/contractor toggle is set only through
        /// its own commands or by SetAllData.
        /// </summary>
        private void EmployeeSelected(EmployeeResponse employee)
        {
            _selectedEmployee = employee;
            EmployeeName = employee.FullName;
        }
        #endregion
        #region Observable properties

        /// <summary>
        /// The CompletionStatus setter does not notify these derived properties.
        /// SetAsOpenCompletionStatus and SetAsResolvedCompletionStatus raise them by hand, but a
        /// change made inside SetAllData does not.
        /// </summary>
        public bool IsCompleted => CompletionStatus == CompletionStatus.Resolved;

        public bool IsResolvedRadioSelected => CompletionStatus == CompletionStatus.Resolved;
        public string AssignedToText => CompletionStatus == CompletionStatus.Open ? LocalizationStrings.AssignedTo : LocalizationStrings.ByWho;


        /// <summary>
        /// A new list is built on each read. Its order pairs with CheckedCommands and
        /// CompletionStatusSelectedIndex.
        /// </summary>
        public List<string> CompletionStatusTextValues => new List<string>()
        {
            LocalizationStrings.Open,
            LocalizationStrings.Resolved,
        };

        public List<ICommand> CheckedCommands => new List<ICommand>()
        {
            OpenCompletionCommand,
            ResolvedCompletionCommand,
        };

        public AuditForm AuditForm { get; set; }

        /// <summary>
        /// Entry order pairs with AssignedToCommands and AssignedToSelectedIndex.
        /// </summary>
        public List<string> AssignedToTextValues => new List<string>()
        {
            LocalizationStrings.Employee,
            LocalizationStrings.Contractor
        };

        public List<ICommand> AssignedToCommands => new List<ICommand>()
        {
            AssignedToEmployeeCommand,
            AssignedToContractorCommand,
        };

        public string EmployeeName
        {
            get => _employeeName;
            set => SetProperty(ref _employeeName, value);
        }

        public string ActionExplanation
        {
            get => _actionExplanation;
            set => SetProperty(ref _actionExplanation, value);
        }

        public CompletionStatus CompletionStatus
        {
            get => _completionStatus;
            set => SetProperty(ref _completionStatus, value);
        }

        public string ScoreExplanation
        {
            get => _scoreExplanation;
            set => SetProperty(ref _scoreExplanation, value);
        }

        public string HowCanBeResolved
        {
            get => _howCanBeResolved;
            set => SetProperty(ref _howCanBeResolved, value);
        }

        public int AssignedToSelectedIndex
        {
            get => _assignedToSelectedIndex;
            set => SetProperty(ref _assignedToSelectedIndex, value);
        }

        public int CompletionStatusSelectedIndex
        {
            get => _completionStatusSelectedIndex;
            set => SetProperty(ref _completionStatusSelectedIndex, value);
        }

        public bool IsAssignedToEmployee
        {
            get => _isAssignedToEmployee;
            set => SetProperty(ref _isAssignedToEmployee, value);
        }

        public DateTime MinimumDate
        {
            get => _minimumDate;
            set => SetProperty(ref _minimumDate, value);
        }

        public DateTime? DueDate
        {
            get => _dueDate;
            set => SetProperty(ref _dueDate, value);
        }

        /// <summary>
        /// Raises notifications on every set, even when the value is unchanged, and also raises one
        /// for IsNewContractorSelected.
        /// </summary>
        public ContractorResponse SelectedContractor
        {
            get => _selectedContractor;
            set
            {
                _selectedContractor = value;
                RaisePropertyChanged();
                RaisePropertyChanged("IsNewContractorSelected");
            }
        }

        public string ContractorName
        {
            get => _contractorName;
            set => SetProperty(ref _contractorName, value);
        }

        public string Problem
        {
            get => _problem;
            set => SetProperty(ref _problem, value);
        }

        public string Resolution
        {
            get => _resolution;
            set => SetProperty(ref _resolution, value);
        }

        public DateTime? CompletedDate
        {
            get => _completedDate;
            set => SetProperty(ref _completedDate, value);
        }

        public string ContractorInformation
        {
            get => _contractorInformation;
            set => SetProperty(ref _contractorInformation, value);
        }

        /// <summary>
        /// Built lazily once per instance from a copy of the shared contractor list, with a
        /// placeholder row named with the select-contractor prompt inserted at index 0.
        /// </summary>
        public List<ContractorResponse> Contractors
        {
            get
            {
                if (_contractors != null) return _contractors;
               
                _contractors = ReportData.SharedInstance.ContractorList.ToList();
                _contractors.Insert(0, new ContractorResponse { Name = LocalizationStrings.SelectContractor });

                // The first read also resets _selectedContractor to the placeholder, bypassing the
                // property, so bindings are not told about it.
                _selectedContractor = _contractors[0];
               
                return _contractors;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always
        /// receive the same instance.
        /// </summary>
        public ICommand AssignCommand =>
            _assignCommand ?? (_assignCommand = new Command(async () => await AssignCommandAsync()));

        public ICommand OpenCompletionCommand =>
            _openCompletionCommand ??
            (_openCompletionCommand = new Command(SetAsOpenCompletionStatus));

        public ICommand ResolvedCompletionCommand =>
            _resolvedCompletionCommand ??= new Command(SetAsResolvedCompletionStatus);

        public ICommand ChooseEmployeeCommand =>
            _chooseEmployeeCommand ?? (_chooseEmployeeCommand = new Command(async () => await ChooseEmployeeAsync()));

        public ICommand ChooseContractorCommand =>
           _chooseContractorCommand ??= new Command(async () => await ChooseContractorAsync());

        public ICommand AssignedToEmployeeCommand =>
            _assignedToEmployeeCommand ??= new Command(SetAsAssignedToEmployee);

        public ICommand AssignedToContractorCommand =>
            _assignedToContractorCommand ??= new Command(SetAsAssignedToContractor);

        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new Command(async () => await CancelCommandAsync()));

        public ICommand BackCommand =>
            _backCommand ?? (_backCommand = new Command(async () => await BackCommandAsync()));

        #endregion
        #region Methods
        private void SetAsAssignedToEmployee()
        {
            IsAssignedToEmployee = true;
        }
        private void SetAsAssignedToContractor()
        {
            IsAssignedToEmployee = false;
        }

        /// <summary>
        /// Besides setting the status, raises the derived properties whose values depend on it.
        /// </summary>
        private void SetAsOpenCompletionStatus()
        {
            CompletionStatus = CompletionStatus.Open;
            RaisePropertyChanged("AssignedToText");
            RaisePropertyChanged("IsCompleted");
            RaisePropertyChanged("IsResolvedRadioSelected");
        }

        private void SetAsResolvedCompletionStatus()
        {
            CompletionStatus = CompletionStatus.Resolved;
            RaisePropertyChanged("AssignedToText");
            RaisePropertyChanged("IsCompleted");
            RaisePropertyChanged("IsResolvedRadioSelected");
        }

        /// <summary>
        /// The third DataListViewPage argument differs from ChooseEmployeeAsync. The subscription
        /// is one-shot in the same way.
        /// </summary>
        private async Task ChooseContractorAsync()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Contractors, null, false));
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", (obj) =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this,"ItemSelected");
                var selectedObj = obj as ContractorResponse;
                if (selectedObj != null)
                {
                    // Writes the field directly, so no SelectedContractor notification is raised.
                    // SetContractorInformation still picks up the new contractor because it reads
                    // the property getter.
                    _selectedContractor = selectedObj;
                    ContractorName = selectedObj.Name;
                    
                    SetContractorInformation();
                }
            });
        }
        #endregion
    }
}
