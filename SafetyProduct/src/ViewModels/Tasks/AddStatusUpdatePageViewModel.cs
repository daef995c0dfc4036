/*
 * Adds a status update to a task, or completes it, depending on the task received through
 * navigation. That task's IsComplete flag sets the page labels, the flag sent to the server and
 * the parameters passed back. Photos are chosen with an optional description, and on save any not
 * yet uploaded are uploaded one by one. Their ids and the trimmed text then go in a single update
 * request inside SendAsync. After a success the user is told and sent back; after a failure the
 * page keeps its data, and photos that already got an id are not uploaded again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.Remote.Services.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.Tasks
{
    public class AddStatusUpdatePageViewModel : NewBaseViewModel
    {
        private readonly ITasksService _tasksService;
        private readonly IPhotoHelperService _photoHelperService;
        private SingleTaskModel _model;
        /// <summary>
        /// Taken from the task on arrival; it drives the labels, the IsComplete value in the
        /// request, and which parameter is passed back.
        /// </summary>
        private bool _isComplete;
        private string _actionTaken;
        private string _titleText;
        private string _questionText;
        private string _buttonText;

        public AddStatusUpdatePageViewModel(INavigationService navigationService, ITasksService tasksService, IPhotoHelperService photoHelperService)
            : base(navigationService)
        {
            _tasksService = tasksService;
            _photoHelperService = photoHelperService;
            AddPhotoCommand = new Command(async () => await AddPhotoAsync());
            // Removes that exact PhotoData instance from the list.
            RemovePhotoCommand = new Command<PhotoData>(photo => Photos.Remove(photo));
            CancelCommand = new Command(async () => await NavigationService.GoBackAsync());
            SaveUpdateCommand = new Command(async () => await SaveUpdateAsync());
        }

        public ObservableCollection<PhotoData> Photos { get; } = new ObservableCollection<PhotoData>();

        public ICommand AddPhotoCommand { get; }

        public ICommand RemovePhotoCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand SaveUpdateCommand { get; }

        public string ActionTaken
        {
            get => _actionTaken;
            set => SetProperty(ref _actionTaken, value);
        }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string QuestionText
        {
            get => _questionText;
            set => SetProperty(ref _questionText, value);
        }

        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty(ref _buttonText, value);
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // The key is used as spelled; when it is missing or holds null, no task is set and
            // SaveUpdateAsync returns without doing anything.
            if (!parameters.TryGetValue("OneTasModel", out SingleTaskModel model) || model == null)
            {
                return;
            }

            _model = model;
            // A null IsComplete counts as false, so the page behaves as an ordinary update.
            _isComplete = model.IsComplete == true;
            TitleText = _isComplete ? LocalizationStrings.Completed : LocalizationStrings.Update;
            QuestionText = _isComplete ? LocalizationStrings.Resolution : LocalizationStrings.ActionText;
            ButtonText = _isComplete ? LocalizationStrings.Submit : LocalizationStrings.Update;
        }

        private async Task AddPhotoAsync()
        {
            // A null result means no photo was chosen, so no description prompt appears.
            var photo = await _photoHelperService.ChooseOrTakeCameraPhotoAsync();
            if (photo == null)
            {
                return;
            }

            var description = await DialogService.PromptAsync(new PromptConfig
            {
                Title = LocalizationStrings.AddImageDescriptionTitle,
                Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                IsCancellable = true,
                OkText = LocalizationStrings.OK,
                CancelText = LocalizationStrings.Cancel
            });

            // Cancelling the prompt still keeps the photo, with an empty description; only the
            // local path is kept until upload.
            Photos.Add(new PhotoData { ImageURI = photo.Path, ImageDescription = description.Ok ? description.Text : string.Empty });
        }

        private async Task SaveUpdateAsync()
        {
            if (_model == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(ActionTaken))
            {
                // QuestionText names the required field, either Resolution or ActionText,
                // depending on the mode.
                await DialogService.AlertAsync(string.Format(LocalizationStrings.SpecificFieldRequired, QuestionText), LocalizationStrings.Warning, LocalizationStrings.OK);
                return;
            }

            // The uploads run inside the send delegate, so they share its connectivity check,
            // loading dialog and error alert with the update request.
            if (!await SendAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.SomethingWentWrong, async () =>
            {
                var imageIds = new List<int>();
                foreach (var photo in Photos)
                {
                    // ID 0 marks a photo not yet uploaded; the returned id is stored on the photo,
                    // so a retry after a failed update skips photos already uploaded.
                    if (photo.ID == 0)
                    {
                        photo.ID = await WebServices.UploadAuditImageAsync(photo, Convert.ToBase64String(await File.ReadAllBytesAsync(photo.ImageURI)));
                    }

                    // Photos whose ID is not positive after this step are left out of the request,
                    // and the update is still sent.
                    if (photo.ID > 0)
                    {
                        imageIds.Add((int)photo.ID);
                    }
                }

                return await _tasksService.UpdateTaskStatusAsync(new TaskUpdateModel
                {
                    TaskId = _model.Id,
                    Text = ActionTaken.Trim(),
                    IsComplete = _isComplete,
                    ImageIds = imageIds
                });
            }))
            {
                return;
            }

            await DialogService.AlertAsync(_isComplete ? LocalizationStrings.TaskCompleted : LocalizationStrings.TaskUpdated, LocalizationStrings.Success, LocalizationStrings.OK);
            // A completed task returns "IsCompleted" true; an update returns the task id under
            // "TaskId".
            var navigationParameters = _isComplete
                ? new NavigationParameters { { "IsCompleted", true } }
                : new NavigationParameters { { "TaskId", _model.Id } };
            await NavigationService.GoBackAsync(navigationParameters);
        }
    }
}
