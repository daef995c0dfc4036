/*
 * Reassigns a task to another employee chosen from the employee list popup. The popup's choice
 * comes back through MessagingCenter "ItemSelected", which sets the selected employee and the
 * displayed name. Reassigning requires an employee whose EmployeeId parses as an int, and sends
 * the task id, that id and the optional trimmed comment through SendAsync. On success it alerts
 * and returns to the previous page with "IsCompleted" true.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.Remote.Services.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.Tasks
{
    public class ReassignPageViewModel : NewBaseViewModel
    {
        private readonly ITasksService _tasksService;
        private SingleTaskModel _model;
        private EmployeeResponse _selectedEmployee;
        /// <summary>
        /// Shows the select-employee prompt until an employee is chosen.
        /// </summary>
        private string _assignedToText = LocalizationStrings.SelectEmployee;
        private string _comment;

        public ReassignPageViewModel(INavigationService navigationService, ITasksService tasksService) : base(navigationService)
        {
            _tasksService = tasksService;
            SelectEmployeeCommand = new Command(async () => await SelectEmployeeAsync());
            CancelCommand = new Command(async () => await NavigationService.GoBackAsync());
            ReassignCommand = new Command(async () => await ReassignAsync());
        }

        public ICommand SelectEmployeeCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand ReassignCommand { get; }

        public string AssignedToText
        {
            get => _assignedToText;
            set => SetProperty(ref _assignedToText, value);
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Without this key, _model is left null and ReassignAsync returns without doing
            // anything.
            parameters.TryGetValue("OneTasModel", out _model);
        }

        private async Task SelectEmployeeAsync()
        {
            await PopupNavigation.Instance.PushAsync(new DataListViewPage(EListDataType.Employees, null, true), true);
            // The handler unsubscribes on the first message, so each opening of the popup accepts
            // one selection; a message carrying something other than an employee is ignored but
            // still ends the subscription.
            MessagingCenter.Subscribe<ResponseObject>(this, "ItemSelected", obj =>
            {
                MessagingCenter.Unsubscribe<ResponseObject>(this, "ItemSelected");
                if (obj is EmployeeResponse employee)
                {
                    _selectedEmployee = employee;
                    AssignedToText = employee.FullName;
                }
            });
        }

        private async Task ReassignAsync()
        {
            if (_model == null)
            {
                return;
            }

            // EmployeeId is a string; "42" gives 42, while an empty or non-numeric id is treated
            // the same as no selection.
            if (_selectedEmployee == null || !int.TryParse(_selectedEmployee.EmployeeId, out var employeeId))
            {
                await DialogService.AlertAsync(LocalizationStrings.SelectPersonToUpdate, LocalizationStrings.Warning, LocalizationStrings.OK);
                return;
            }

            // The comment is optional, so a null comment is sent as null, and otherwise it is
            // trimmed.
            if (!await SendAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.SomethingWentWrong,
                () => _tasksService.ReassignTasksAsync(new TaskReassignModel { TaskId = _model.Id, AssignedTo = employeeId, Text = Comment?.Trim() })))
            {
                return;
            }

            await DialogService.AlertAsync(LocalizationStrings.TaskReAssigned, LocalizationStrings.Success, LocalizationStrings.OK);
            // A reassignment returns the same "IsCompleted" true parameter as a completed task.
            await NavigationService.GoBackAsync(new NavigationParameters { { "IsCompleted", true } });
        }
    }
}
