/*
 * Completes a witness task by sending the witness statement as the task's completion text. The
 * task comes in through navigation, and the statement is required. The request goes through
 * SendAsync with IsComplete always true. After a success the user is told and sent back with
 * "IsCompleted" true; after a failure the page stays open with the statement kept.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using SafetyProduct.Data.Remote.Services.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.Tasks
{
    public class CompleteWitnessTaskPageViewModel : NewBaseViewModel
    {
        private readonly ITasksService _tasksService;
        private SingleTaskModel _model;
        private string _witnessStatement;

        public CompleteWitnessTaskPageViewModel(INavigationService navigationService, ITasksService tasksService) : base(navigationService)
        {
            _tasksService = tasksService;
            CancelCommand = new Command(async () => await NavigationService.GoBackAsync());
            CompleteCommand = new Command(async () => await CompleteAsync());
        }

        public ICommand CancelCommand { get; }

        public ICommand CompleteCommand { get; }

        public SingleTaskModel Model
        {
            get => _model;
            private set => SetProperty(ref _model, value);
        }

        public string WitnessStatement
        {
            get => _witnessStatement;
            set => SetProperty(ref _witnessStatement, value);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Without this key, Model stays null, and CompleteAsync then returns without doing
            // anything.
            if (parameters.TryGetValue("OneTasModel", out SingleTaskModel model))
            {
                Model = model;
            }
        }

        private async Task CompleteAsync()
        {
            if (Model == null)
            {
                return;
            }

            // A blank or whitespace-only statement blocks the request and names the WitnessReport
            // field in the alert.
            if (string.IsNullOrWhiteSpace(WitnessStatement))
            {
                await DialogService.AlertAsync(string.Format(LocalizationStrings.SpecificFieldRequired, LocalizationStrings.WitnessReport), LocalizationStrings.Warning, LocalizationStrings.OK);
                return;
            }

            // The statement is trimmed, and no images are sent with a witness completion.
            if (!await SendAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.SomethingWentWrong,
                () => _tasksService.UpdateTaskStatusAsync(new TaskUpdateModel { TaskId = Model.Id, Text = WitnessStatement.Trim(), IsComplete = true })))
            {
                return;
            }

            await DialogService.AlertAsync(LocalizationStrings.TaskCompleted, LocalizationStrings.Success, LocalizationStrings.OK);
            // The previous page receives "IsCompleted" true, the same parameter
            // AddStatusUpdatePageViewModel returns for a completed task.
            await NavigationService.GoBackAsync(new NavigationParameters { { "IsCompleted", true } });
        }
    }
}
