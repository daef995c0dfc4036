/*
 * Backs a form that creates a generic task from a title, a due date, an assignee and a
 * description. The constructor seeds the date fields and commands, the Date setter keeps
 * DateString in step, and the assignee is picked from a popup list whose choice comes back through
 * MessagingCenter. Submitting checks the network, then validates and posts a CreateTaskModel, and
 * on success goes back with a "NewTaskAdded" flag. The validity flags start true, so no field
 * shows an error until the first submit fails, and after that editing the title or description
 * clears its error once the text is non-blank.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyProduct.Data.Remote.Services.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Pages;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using Acr.UserDialogs;
using MvvmHelpers;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;

namespace SafetyProduct.ViewModels.Tasks
{
    public class AddNewTaskPageViewModel : NewBaseViewModel
    {
        private readonly ITasksService _tasksService;

        private string _title;
        private string _dateString;
        private DateTime _date;
        private DateTime _minDate;
        private ICommand _selectEmployeeCommand;
        private string _employeeName;
        private EmployeeResponse _selectedEmployee;
        private ICommand _createTaskCommand;
        private bool _isTitleValid;
        private bool _isEmployeeSelected;
        private string _description;
        private bool _isDescriptionValid;

        public AddNewTaskPageViewModel(
            INavigationService navigationService,
            ITasksService tasksService)
            : base(navigationService)
        {
            _tasksService = tasksService;

            Date = DateTime.Now;
            MinDate = DateTime.Now;
            FormatDate(Date);
            SelectEmployeeCommand = new AsyncCommand(OnTapOnAssignedByAsync);
            EmployeeName = LocalizationStrings.ChooseAssignee;

            CreateTaskCommand = new AsyncCommand(CreateTaskCommandExecuteAsync);

            // All three flags start true so the form shows no error state before the user first
            // submits.
            IsTitleValid = true;
            IsDescriptionValid = true;
            IsEmployeeSelected = true;
        }

        #region -- Public properties --

        public string Title
        {
            get => _title;
            set
            {
                _ = SetProperty(ref _title, value);
                ClearTitleValidation();
            }
        }

        public string DateString
        {
            get => _dateString;
            set
            {
                _ = SetProperty(ref _dateString, value);
            }
        }

        public DateTime MinDate
        {
            get => _minDate;
            set
            {
                _ = SetProperty(ref _minDate, value);
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                // DateString is reformatted only for a real change, so setting the same date or
                // DateTime.MinValue leaves the shown text as it was.
                if (value != _date && value != DateTime.MinValue)
                {
                    FormatDate(value);
                }

                _ = SetProperty(ref _date, value);
            }
        }

        public ICommand SelectEmployeeCommand
        {
            get => _selectEmployeeCommand;
            set
            {
                _ = SetProperty(ref _selectEmployeeCommand, value);
            }
        }

        public string EmployeeName
        {
            get => _employeeName;
            set
            {
                _ = SetProperty(ref _employeeName, value);
            }
        }

        public bool IsTitleValid
        {
            get => _isTitleValid;
            set
            {
                _ = SetProperty(ref _isTitleValid, value);
            }
        }

        public ICommand CreateTaskCommand
        {
            get => _createTaskCommand;
            set
            {
                _ = SetProperty(ref _createTaskCommand, value);
            }
        }

        public bool IsEmployeeSelected
        {
            get => _isEmployeeSelected;
            set
            {
                _ = SetProperty(ref _isEmployeeSelected, value);
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _ = SetProperty(ref _description, value);
                ClearDescriptionValidation();
            }
        }

        public bool IsDescriptionValid
        {
            get => _isDescriptionValid;
            set
            {
                _ = SetProperty(ref _isDescriptionValid, value);
            }
        }

        #endregion -- Public properties --

        #region -- Private helpers --

        private void FormatDate(DateTime date)
        {
            // The invariant culture gives English month names on any device locale; the fifth of
            // March formats as "March 05, " followed by the four-digit year.
            DateString = date.ToString("MMMM dd, yyyy", CultureInfo.InvariantCulture);
        }

        private async Task OnTapOnAssignedByAsync()
        {
            // The popup lists employees; the user's choice is not returned by this call but
            // published later as an "ItemSelected" message.
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees));

            // The handler unsubscribes on its first message, so each subscription handles exactly
            // one selection.
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", async (obj) =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                // A result that is not an EmployeeResponse leaves the previous selection and name
                // unchanged.
                if (obj is EmployeeResponse response)
                {
                    _selectedEmployee = response;
                    EmployeeName = response.FullName;
                }

                // Runs even after a valid pick so IsEmployeeSelected is refreshed, clearing an
                // earlier error or alerting again if nothing is selected yet.
                _ = ValidateEmployee();
            });
        }

        private async Task CreateTaskCommandExecuteAsync()
        {
            // The network check comes before validation, so an offline user sees only the
            // no-internet alert.
            if (!WebServices.HasNetworkConnection())
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.NoInternet);

                return;
            }

            // The checks short-circuit: only the first failing one runs, sets its flag and shows
            // its alert, and the later flags keep their previous values.
            if (!ValidateTitle() || !ValidateEmployee() || !ValidateDescription())
            {
                return;
            }

            UserDialogs.Instance.ShowLoading();

            // The employee id is converted with Convert.ToInt32, and the type is always Generic
            // whatever else is entered.
            var taskModel = new CreateTaskModel()
            {
                Title = Title,
                DueDate = Date,
                UserAssignedTo = Convert.ToInt32(_selectedEmployee.EmployeeId),
                Description = Description,
                TaskTypeId = (int)ETaskType.Generic
            };

            var response = await _tasksService.CreateTaskAsync(taskModel);

            UserDialogs.Instance.HideLoading();

            // On a null or failed response the page stays open with the entered values, so the
            // user can retry.
            if (response == null || !response.IsSuccess)
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.SomethingWentWrong);

                return;
            }

            // The flag is handed back to the previous page as the only result of a successful
            // creation.
            var navParams = new NavigationParameters
            {
                { "NewTaskAdded", true },
            };

            await NavigationService.GoBackAsync(navParams);
        }

        #region -- Validations --

        /// <summary>
        /// Only ever clears an error: when the flag is already true nothing changes, so typing
        /// alone never raises an error before a submit.
        /// </summary>
        private void ClearTitleValidation()
        {
            if (!IsTitleValid)
            {
                IsTitleValid = !string.IsNullOrWhiteSpace(Title);
            }
        }

        private void ClearDescriptionValidation()
        {
            if (!IsDescriptionValid)
            {
                IsDescriptionValid = !string.IsNullOrWhiteSpace(Description);
            }
        }

        /// <summary>
        /// The flag and the result agree: null, empty or whitespace-only titles set it false, alert
        /// with a warning and return false.
        /// </summary>
        private bool ValidateTitle()
        {
            IsTitleValid = !string.IsNullOrWhiteSpace(Title);
            if (string.IsNullOrWhiteSpace(Title))
            {
                _ = UserDialogs.Instance.Alert(LocalizationStrings.EmptyTitleError, LocalizationStrings.Warning);

                return false;
            }

            return true;
        }

        private bool ValidateEmployee()
        {
           // The flag is updated before the alert so the view can mark the assignee field even
           // while the alert is open.
           IsEmployeeSelected = _selectedEmployee != null;
            if (_selectedEmployee == null) { 
                _ = UserDialogs.Instance.Alert(LocalizationStrings.SelectEmployee, LocalizationStrings.Warning);

                return false;
            }

            return true;
        }

        private bool ValidateDescription()
        {
            // Same rule as the title: a description of only spaces counts as missing.
            IsDescriptionValid = !string.IsNullOrWhiteSpace(Description);
            if (string.IsNullOrWhiteSpace(Description))
            {
                _ = UserDialogs.Instance.Alert(LocalizationStrings.DescriptionMandatory, LocalizationStrings.Warning);

                return false;
            }

            return true;
        }
        #endregion -- Validations --

        #endregion -- Private helpers --
    }
}
