/*
 * Backs a modal page where the user explains a chosen score: it shows the score label, edits the
 * problem text and manages photos, then writes the results back into the shared
 * OneToFiveItemScoreViewModel. GoToNextAsync stores the problem and the uploaded photos' IDs and
 * images in ScoreItemFullModel, then either pushes the action-required page when the score is at
 * or below the threshold or closes this page. Every closing path except Back pops the modal, waits
 * 100 ms and raises FinishedScoreExplanationEvent. Photos taken online get the ID returned by the
 * upload; offline photos are stored locally and tracked in _unuploadedImageList, which keeps them
 * out of ImageIds. AuditForm must be assigned before photos are added or loaded, because both
 * paths read AuditForm.ID and AuditForm.InstanceID.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Prism.Ioc;
using MvvmHelpers;
using SafetyProduct.Utilities;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Resources;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Legacy.Data.Audit;
using Plugin.Media.Abstractions;
using TelnoNex.PlatformInfo;
using SafetyProduct.Models;
using SafetyProduct.ViewModels.Inspections;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Views.Inspections;

#endregion


namespace SafetyProduct.ViewModels.Inspections.Score
{
    public class ScoreExplanationPageViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Resolved from the application container in the constructor and used only to let the user
        /// pick or take a photo.
        /// </summary>
        private readonly IPhotoHelperService _photoHelperService;

        /// <summary>
        /// The score being explained; its ScoreItemFullModel receives the problem text and image
        /// lists, and its ScoreValue and Threshold decide which page follows.
        /// </summary>
        private OneToFiveItemScoreViewModel _scoreViewModel;
        /// <summary>
        /// Used only on cancel, to look up the score value in the question's ScoreQuestionsList.
        /// </summary>
        private AuditQuestionViewModel _auditQuestionViewModel;

        // List of photos to not upload to remote DB, we store them locally even if there is an internet connection
        // to allow deleting. This could be used if we want to delete multiple photos and then post them all
        // to the webservice.
        private List<AuditQuestionFailPhotoData> _unuploadedImageList = new List<AuditQuestionFailPhotoData>();

        /// <summary>
        /// Holds the previous score and the selectable score items that cancel restores, and is
        /// passed on to the action-required page.
        /// </summary>
        private ScoreSetNumberPageViewModel _scoreSetNumberPage;

        private string _scoreTitle;
        private string _problem = string.Empty;
        /// <summary>
        /// LoadImages replaces this whole collection, so views must follow the Photos property
        /// change rather than only the collection's own change events.
        /// </summary>
        private ObservableCollection<AuditQuestionFailPhotoData> _photos = new ObservableCollection<AuditQuestionFailPhotoData>();

        #endregion
        /// <summary>
        /// Raised after this page has been popped by cancel, by a score above the threshold, or by
        /// the action-required page finishing; Back does not raise it.
        /// </summary>
        public event Action FinishedScoreExplanationEvent;
        /// <summary>
        /// Invoked right after a new photo is added to Photos and before any upload, so the photo's
        /// ID may not be set yet.
        /// </summary>
        public Action<AuditQuestionFailPhotoData> ImageAdded;

        #region Properties
        public AuditQuestion Question { get; set; }
        public AuditForm AuditForm { get; set; }

        public string ScoreTitle
        {
            get => _scoreTitle;
            set => SetProperty(ref _scoreTitle, value);
        }

        public string Problem
        {
            get => _problem;
            set => SetProperty(ref _problem, value);
        }
        public ObservableCollection<AuditQuestionFailPhotoData> Photos
        {
            get => _photos;
            set => SetProperty(ref _photos, value);
        }

        #endregion

        #region Commnads
        public ICommand AddPhotoCommand
        {
            // Each command is created on first access and the same instance is returned
            // afterwards.
            get { return _addPhotoCommand ??= new AsyncCommand(ExecuteAddPhotoCommandAsync); }
        }
        public ICommand BackCommand
        {
            get { return _backCommand ??= new Command(async () => await BackCommandAsync()); }
        }
        public ICommand CancelCommand
        {
            get { return _cancelCommand ??= new Command(async () => await CancelCommandAsync()); }
        }

        public ICommand GoToNextCommand
        {
            get { return _goToNextCommand ??= new Command(async () => await GoToNextAsync()); }
        }

        private ICommand _addPhotoCommand;
        private ICommand _backCommand;
        private ICommand _cancelCommand;
        private ICommand _goToNextCommand;
        #endregion

        /// <summary>
        /// Needs Application.Current to be the App type so the container can be reached; AuditForm
        /// is not set here and must be assigned by the caller.
        /// </summary>
        public ScoreExplanationPageViewModel(INavigation navigation, OneToFiveItemScoreViewModel scoreViewModel, AuditQuestion auditQuestion, ScoreSetNumberPageViewModel scoreSetNumberPage, AuditQuestionViewModel auditQuestionViewModel)
            : base(navigation)
        {
            _photoHelperService = (Application.Current as App).Container.Resolve<IPhotoHelperService>();
            _scoreViewModel = scoreViewModel;
            _scoreSetNumberPage = scoreSetNumberPage;
            _auditQuestionViewModel = auditQuestionViewModel;
            Question = auditQuestion;
            SetAllUIData();
        }

        private async Task CancelCommandAsync()
        {
            // Nothing changes unless the user confirms that the answer will be lost.
            if (await GetUserDialogService().ConfirmAsync(LocalizationStrings.CancelLostQuestion, LocalizationStrings.Warning, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                // Restores the score value from the question's score entry whose ID matches the
                // previous score, or null if none matches, so text and images written earlier are
                // dropped with the previous full model put back below.
                _scoreViewModel.ScoreValue = _auditQuestionViewModel.Question.ScoreQuestionsList.FirstOrDefault(q => q.ID == (long?)_scoreSetNumberPage.PreviousScoreViewModel.ScoreId)?.ScoreValue;
                _scoreSetNumberPage.SelectedScore = _scoreSetNumberPage.ScoreItemsCollection.FirstOrDefault(score => score.Id == _scoreSetNumberPage.PreviousScoreViewModel.ScoreId);
                _scoreViewModel.ScoreItemFullModel = _scoreSetNumberPage.PreviousScoreViewModel;
                // Runs on the main thread; the finish event is raised 100 ms after the pop has
                // completed.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopModalAsync();
                    await Task.Delay(100);
                    FinishedScoreExplanationEvent?.Invoke();
                });
            }
        }

        #region Properties

        private void SetAllUIData()
        {
            this.ScoreTitle = this._scoreViewModel.ScoreLabel;
            // A null problem becomes an empty string so the whitespace check in GoToNextAsync
            // works.
            this.Problem = this._scoreViewModel.ScoreItemFullModel.Problem ?? string.Empty;
            // SetProperty skips notification when the value is unchanged, so this explicit raise
            // makes bindings refresh even then.
            this.RaisePropertyChanged("Problem");
        }

        private async Task GoToNextAsync()
        {
            // A problem that is empty or only whitespace blocks moving on and shows the alert at
            // the end instead.
            if (!String.IsNullOrWhiteSpace(Problem))
            {
                _scoreViewModel.ScoreItemFullModel.Problem = Problem;
                // Only photos that reached the server count; for example, photo A uploaded with ID
                // 12 and photo B taken offline give ImageIds of [12].
                _scoreViewModel.ScoreItemFullModel.ImageIds = Photos.Where(p => !_unuploadedImageList.Contains(p)).Select(t => t.ID).ToList();

                List<AuditQuestionFailPhotoData> trueImages = Photos.Where(p => !_unuploadedImageList.Contains(p)).ToList();
                // The list from ToList is never null; each uploaded photo is appended to Images as
                // a FileApiModel, with its ID cast to int, only when Images exists and holds no
                // entry with that ID.
                if (trueImages != null)
                {
                    if (trueImages.Count > 0)
                    {
                        foreach (var item in trueImages)
                        {
                            if (_scoreViewModel.ScoreItemFullModel.Images != null)
                            {
                                FileApiModel existingItem = _scoreViewModel.ScoreItemFullModel.Images.FirstOrDefault(image => image.Id == item.ID);
                                if (existingItem == null)
                                {
                                    var data = new FileApiModel()
                                    {
                                        Description = item.ImageDescription,
                                        Id = (int)item.ID,
                                        ImageUrl = item.ImageURI,
                                    };

                                    if (_scoreViewModel.ScoreItemFullModel.Images.FirstOrDefault(i => i.Id == (int)item.ID) == null)
                                    {
                                        _scoreViewModel.ScoreItemFullModel.Images.Add(data);
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Check if we reached the threshold
                if (_scoreViewModel.ScoreValue <= _scoreViewModel.Threshold)
                {
                    //Move to "ActionRequiredPage"
                    var actionReqVM = new ActionRequiredPageViewModel(Navigation, _scoreViewModel, _scoreSetNumberPage, _auditQuestionViewModel)
                    {
                        AuditForm = AuditForm
                    };
                    // Removing before adding keeps the handler attached once to this new view
                    // model.
                    actionReqVM.AssignFinishEvent -= ActionReqVM_AssignFinishEvent;
                    actionReqVM.AssignFinishEvent += ActionReqVM_AssignFinishEvent;
                    await this.Navigation.PushModalAsync(new ActionRequiredPage(actionReqVM));
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PopModalAsync();
                        await Task.Delay(100);
                        FinishedScoreExplanationEvent?.Invoke();
                    });
                }
            }
            else
            {
                await GetUserDialogService().AlertAsync(LocalizationStrings.FillAllFilds, LocalizationStrings.Warning, LocalizationStrings.OK);
            }
        }

        private void ActionReqVM_AssignFinishEvent()
        {
            // When the action-required page reports it is done, this page pops itself too and
            // passes the finish on to its own listeners.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();
                await Task.Delay(100);
                FinishedScoreExplanationEvent?.Invoke();
            });
        }

        private async Task BackCommandAsync()
        {
            // Back keeps the typed problem in the model but does not save photo IDs or images and
            // does not raise the finish event.
            _scoreViewModel.ScoreItemFullModel.Problem = Problem;
            await this.Navigation.PopModalAsync(true);
        }

        #endregion
        #region Data Background Methods
        private async Task AddPhotoToList(string filePath)
        {

            // A null or empty path, as from a cancelled pick, adds nothing.
            if (!string.IsNullOrEmpty(filePath))
            {
                //Create a new image model
                string comment = await GetImageDescriptionAsync();
                // The description is asked for before the photo is built; AuditFailResultID links
                // the photo to the question being scored.
                AuditQuestionFailPhotoData photo = new AuditQuestionFailPhotoData()
                {
                    ImageURI = filePath,
                    AuditID = AuditForm.ID,
                    AuditInstanceID = AuditForm.InstanceID,
                    ImageDescription = comment,
                    AuditFailResultID = Question.ID
                };
                // Add photo to list
                Photos.Add(photo);
                // The photo is shown at once, before the upload finishes.
                ImageAdded?.Invoke(photo);
                //check for connecton and post if connected, otherwise store
                if (WebServices.HasNetworkConnection())
                {
                    // The loading dialog stays up until the upload returns, and the returned value
                    // becomes the photo's ID.
                    using (GetUserDialogService().Loading(LocalizationStrings.UploadingImage))
                        photo.ID = await WebServices.UploadAuditImageAsync(photo);
                }
                else
                {
                    // Offline photos keep no server ID, so GoToNextAsync leaves them out of
                    // ImageIds and Images.
                    _unuploadedImageList.Add(photo);

                    AuditImagesRepository.SharedInstance.StorePhotoData(photo);
                }
            }
        }

        public async Task<bool> RemoveImage(string imageURL)
        {
            // Declining returns false and leaves everything in place.
            bool IsConfirmed = await ShowConfirmAsync(LocalizationStrings.PhotoDeleteConfirmation,
                LocalizationStrings.Yes,
                LocalizationStrings.No);

            if (IsConfirmed)
            {

                var photoToDelete = this.Photos.FirstOrDefault(t => t.ImageURI == imageURL);
                //Do not reuse the deleted image
                this.FileHandler.DeleteFile(imageURL);
                //delete it from the list
                //If the file starts with Fendenex/technicalinspection it means its from a tech insp
                //and should be handled appropriately
                if (!(Path.GetFileNameWithoutExtension(imageURL).Contains("FendenexPhoto")))
                {
                    if (photoToDelete != null)
                    {
                        Photos.Remove(photoToDelete);
                        // The photo's ID is removed from ImageIds and its matching entry from
                        // Images, so the next save no longer includes it.
                        _scoreViewModel.ScoreItemFullModel?.ImageIds?.Remove(photoToDelete.ID);
                        FileApiModel fileApi = _scoreViewModel.ScoreItemFullModel?.Images.FirstOrDefault(image =>
                            image.Id == photoToDelete.ID);
                        if (fileApi != null)
                        {
                            _scoreViewModel.ScoreItemFullModel?.Images.Remove(fileApi);
                        }
                    }
                }

                // Whatever the file name, the entry with this URI is removed from the model's own
                // list of photos awaiting upload.
                var fileToDelete = _scoreViewModel.ScoreItemFullModel?.UnuploadedImageList?.FirstOrDefault(i =>
                    i.ImageURI == imageURL);
                if (fileToDelete != null)
                {
                    _scoreViewModel.ScoreItemFullModel.UnuploadedImageList.Remove(fileToDelete);
                }
                // Deletes from local storage only the offline photos this page added with this
                // URI, then stops tracking them.
                DataAccess.Instance.DeleteItems(_unuploadedImageList.Where(i => i.ImageURI == imageURL).ToList());
                _unuploadedImageList.RemoveAll(i => i.ImageURI == imageURL);


                return true;
            }

            return false;
        }

        /// <summary>
        /// lets us get images if we coming from an action required screen
        /// </summary>
        /// <returns></returns>
        public async Task LoadImages()
        {
            //if the id is null assume it's a new entry and load the photos arleady available
            if (WebServices.HasNetworkConnection())
            {
                // With a connection and no stored image IDs there is nothing to fetch, so Photos
                // is left as it is; without a connection the local lookup runs even when ImageIds
                // is empty.
                if (_scoreViewModel.ScoreItemFullModel?.ImageIds == null ||
                    _scoreViewModel.ScoreItemFullModel.ImageIds.Count == 0)
                {
                    return;
                }
            }
            List<PhotoData> imagesFromIds;
            using (GetUserDialogService().Loading(LocalizationStrings.GettingPhotosLoading))
            {
                if (!WebServices.HasNetworkConnection())
                {
                    // Collects fail photos stored for this question and audit instance, stored
                    // fail photos whose remote ID is in ImageIds, and stored photos whose own ID
                    // is in ImageIds.
                    var photoDataWithNullIDs = DataAccess.Instance.GetItems<AuditQuestionFailPhotoData>()
                        .Where(data => data.AuditFailResultID == Question.ID && data.AuditInstanceID == AuditForm.InstanceID)
                        .Cast<PhotoData>().ToList();
                    var sqliteEntities = DataAccess.Instance.GetItems<AuditQuestionFailPhotoData>();
                    var photoIdsMatches = DataAccess.Instance.GetItems<PhotoData>()
                        .Where(p => _scoreViewModel.ScoreItemFullModel?.ImageIds?.Contains(p.ID) ?? false);
                    var photoDataImageIdsMatches = sqliteEntities.Where(i =>
                        _scoreViewModel.ScoreItemFullModel.ImageIds?.Contains((long)i.RemoteId) ?? false).ToList();
                    // The three sets are merged, and a later entry is dropped when it shares
                    // either the ID or the image URI with one already kept.
                    imagesFromIds =
                        photoDataWithNullIDs.Concat(photoDataImageIdsMatches).Concat(photoIdsMatches).Distinct(
                            new LambdaEqualityComparer<PhotoData>((p0, p1) =>
                                p0.ID == p1.ID || p0.ImageURI == p1.ImageURI)).ToList();
                }
                else
                {
                    // Online, the images are fetched from the web service by their IDs.
                    imagesFromIds = await WebServices.GetAuditImagesAsync(_scoreViewModel.ScoreItemFullModel.ImageIds);
                }
            }
            // A null result leaves an empty photo list.
            if (imagesFromIds == null)
            {
                Photos = new ObservableCollection<AuditQuestionFailPhotoData>();
                return;
            }
            // Rebuilt photos carry only the audit ID, photo ID, description and URI, and none of
            // them is in _unuploadedImageList, so GoToNextAsync counts all of them as uploaded.
            Photos = new ObservableCollection<AuditQuestionFailPhotoData>(imagesFromIds.Select(t => new AuditQuestionFailPhotoData()
            {
                AuditID = AuditForm.ID,
                ID = t.ID,
                ImageDescription = t.ImageDescription,
                ImageURI = t.ImageURI
            }));
        }

        private async Task ExecuteAddPhotoCommandAsync()
        {
            var photo = (await _photoHelperService.ChooseOrTakeCameraPhotoAsync());
            // A null result, such as a cancelled picker, adds nothing; otherwise the photo's file
            // path goes through the same add-and-upload path.
            if (photo != null)
            {
                await AddPhotoToList(photo.Path);
            }
        }
        #endregion



    }
}
