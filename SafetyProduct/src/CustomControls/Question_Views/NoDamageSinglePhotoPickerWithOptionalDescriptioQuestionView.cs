/*
 * Shows one photo question in an audit, where the user can take or pick a single photo, or skip it
 * by tapping "no damage" or typing a description. Photos are added to an observable collection,
 * and its change handler toggles the skip buttons and clears the description. Validate enables the
 * Next button from either the description or the current photo. Uploads run through WebServices;
 * their progress and result come back as an "Uploading" message, which is only handled between
 * OnAppearing and OnDisappearing. GetUserAnswer and RetrieveStoredAnswers write and read the photo
 * and description in ReportData under AnswerKeys[0] and AnswerKeys[1].
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media.Abstractions;
using SafetyProduct.Cells;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    /// <summary>
    /// A question view that holds at most one photo, kept in _currentPhoto. AddPhotoToView always
    /// replaces the displayed cell rather than appending one.
    /// </summary>
    public class NoDamageSinglePhotoPickerWithOptionalDescriptioQuestionView : QuestionView
    {
        /// <summary>
        /// Resolved from the Prism container in the constructor. It opens the camera and the
        /// gallery.
        /// </summary>
        readonly IPhotoHelperService _photoHelperService;
        StackLayout _photosSectionStack;
        PhotoData _currentPhoto;
        ObservableCollection<PhotoData> _photosToUploadCollection;
        Button _takePhotoButton;
        Button _selectPhotoButton;
        Button _noDamageButton;
        /// <summary>
        /// Starts at 0. It is passed to UploadMedia and increases by one after each upload started
        /// online. It is not changed when the photo is queued offline.
        /// </summary>
        int _currentImageIndex;
        StackLayout _selectionLayout;
        Button _iCantTakePhotoButton;
        ExpandableEditor _descriptionTextEdit;
        QuestionObject _question;
        /// <summary>
        /// The order matters. The collection and its handler must exist before CreateUi, and
        /// Validate reads _noDamageButton, so it can only run after CreateUi has built the buttons.
        /// </summary>
        public NoDamageSinglePhotoPickerWithOptionalDescriptioQuestionView(QuestionObject question) : base(question)
        {
            if (_photoHelperService == null)
            {
                // Resolves the service through the application's Prism container. This needs
                // Application.Current to be the App type.
                _photoHelperService = ((PrismApplicationBase)(Application.Current as App)).Container.Resolve<IPhotoHelperService>();
            }
            _question = question;
            _photosToUploadCollection = new ObservableCollection<PhotoData>();
            _photosToUploadCollection.CollectionChanged += PhotosCollectionChanged;
            CreateUi();
            Validate();
        }

        /// <summary>
        /// Runs on every add, remove or clear. While a photo is present, both skip buttons are
        /// hidden and the description is blanked, which also fires TextChanged and so Validate.
        /// Once the collection is empty, the buttons show again and the text is kept.
        /// </summary>
        void PhotosCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _noDamageButton.IsVisible = !_photosToUploadCollection.Any();
            _iCantTakePhotoButton.IsVisible = !_photosToUploadCollection.Any();
            _descriptionTextEdit.Text = _photosToUploadCollection.Any() ? string.Empty : _descriptionTextEdit.Text;
            Validate();
        }


        /// <summary>
        /// Builds the layout top to bottom: the take/pick buttons, the photo cell stack, the "can't
        /// add photo" button, the "no damage" button, and the description editor. The editor starts
        /// hidden until SwitchView shows it.
        /// </summary>
        void CreateUi()
        {
            contentLayout.Spacing = 15.0;
            contentLayout.Children.Add(CreatePhotoSelectionButtons());

            _photosSectionStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            //dont take photo
            _iCantTakePhotoButton = new Button
            {
                CornerRadius = 8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                Padding = 10,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.CantAddPhoto,
                BackgroundColor = Colors.DarkBlue,
                Margin = new Thickness(16, 20, 16, 0)
            };
            // Tapping this always switches to description mode. Validate then keeps Next disabled
            // until some non-blank text is typed.
            _iCantTakePhotoButton.Command = new Command(CantTakePhotoButtonOnClicked);
            //no damage
            _noDamageButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                Padding = 10,
                CornerRadius = 8,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.NodamageForThisView,
                BackgroundColor = Colors.DarkBlue,
                Margin = new Thickness(16, 0)
            };
            // Wired to a handler that fills in the description and advances the page by itself.
            _noDamageButton.Command = new Command(NoDamageButtonOnClicked);

            //stack
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Children.Add(_photosSectionStack);
            contentLayout.Children.Add(_iCantTakePhotoButton);
            contentLayout.Children.Add(_noDamageButton);
            _descriptionTextEdit = new ExpandableEditor
            {
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                Placeholder = LocalizationStrings.Description,
                Margin = new Thickness(16, 0, 16, 0),
                IsVisible = false
            };
            // Each keystroke re-validates, so Next follows the description while no photo is
            // present.
            _descriptionTextEdit.TextChanged += (object o, TextChangedEventArgs e) =>
            {
                Validate();
            };

            contentLayout.Children.Add(_descriptionTextEdit);
            Content = contentLayout;
        }

        /// <summary>
        /// Writes the localized no-damage text as the description, so Validate's non-blank check
        /// would pass. It then enables Next and taps it programmatically. NavPage may be null, in
        /// which case nothing advances.
        /// </summary>
        void NoDamageButtonOnClicked()
        {
            _descriptionTextEdit.Text = LocalizationStrings.NodamageForThisView;
            SwitchView(true);
            NavPage?.SetNextButtonEnabled(true);
            NavPage?.TapNextButtonProgrammatically();
        }

        void CantTakePhotoButtonOnClicked()
        {
            SwitchView(true);
            Validate();
        }
        /// <summary>
        /// When true, it hides the photo pickers and the cell stack, shows the description editor,
        /// and relabels the skip button. When false, it restores the pickers, then hides and
        /// empties the editor.
        /// </summary>
        void SwitchView(bool isVisibleAdditionTextField)
        {
            if (!isVisibleAdditionTextField)
            {
                _selectionLayout.IsVisible = true;
                _iCantTakePhotoButton.Text = LocalizationStrings.CantAddPhoto;
                _photosSectionStack.IsVisible = true;
                _descriptionTextEdit.IsVisible = false;
                _descriptionTextEdit.Text = string.Empty;
            }
            else
            {
                _selectionLayout.IsVisible = false;
                _photosSectionStack.IsVisible = false;
                _iCantTakePhotoButton.Text = LocalizationStrings.ICanAddPhoto;
                _descriptionTextEdit.IsVisible = true;
            }
        }
        #region Lifecycle
        public override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribes for upload progress only while visible. OnDisappearing and CleanUp remove
            // the same subscription.
            MessagingCenter.Subscribe<UploadModel>(this, "Uploading", HandleUploading);
        }
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }
        #endregion
        #region Handling messages
        /// <summary>
        /// Receives upload progress for the photo most recently captured or picked. A true
        /// IsUploading shows a loading dialog. Otherwise the server ID and file name are copied
        /// onto _currentPhoto, the cell is shown on the main thread, and the ID is removed from
        /// ImageIds. A null model only hides the loading dialog.
        /// </summary>
        void HandleUploading(UploadModel model)
        {
            if (model != null)
            {
                if (model.IsUploading)
                {
                    UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingImage);
                }
                else
                {
                    _currentPhoto.ID = model.ImageID;
                    _currentPhoto.ImageURI = model.FileName;
                    UserDialogs.Instance.HideLoading();
                        // The UI update is marshalled to the main thread, because the message may
                        // arrive from another thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            AddPhotoToView(_currentPhoto);
                            Validate();
                        });
                    //remove image id to avoid duplication cells at the end of the audit
                    ReportData.SharedInstance.CurrentStatementData.ImageIds.Remove((int)_currentPhoto.ID);
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }

        }
        #endregion

        /// <summary>
        /// Stores the PhotoData object under AnswerKeys[0] and the photo's server ID as that key's
        /// answer. The ID is saved as an empty string when there is no photo or the ID is still 0,
        /// for example an offline photo. The description is stored under AnswerKeys[1].
        /// DisplayedQuestion needs at least two answer keys.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.PhotoURLs[DisplayedQuestion.AnswerKeys[0]] = _currentPhoto;
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], _currentPhoto != null && _currentPhoto.ID != 0 ? _currentPhoto.ID.ToString() : string.Empty, specialQuestionType: DisplayedQuestion.SpecialQuestionType);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], _descriptionTextEdit.Text, specialQuestionType: DisplayedQuestion.SpecialQuestionType);
            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }

        /// <summary>
        /// Restores the description first and picks the view mode from it: blank text shows the
        /// pickers, any text shows the editor. It then restores the stored photo. Adding that photo
        /// raises PhotosCollectionChanged, which hides the skip buttons and blanks the description.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            _descriptionTextEdit.Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1], DisplayedQuestion.SpecialQuestionType);
            SwitchView(!string.IsNullOrWhiteSpace(_descriptionTextEdit.Text));
            ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.PhotoURLs.TryGetValue(DisplayedQuestion.AnswerKeys[0], out _currentPhoto);
            if (_currentPhoto != null)
            {
                _photosToUploadCollection.Clear();
                _photosToUploadCollection.Add(_currentPhoto);
                // Clearing and re-adding the photo only updates the buttons. The visible cell
                // comes from this refresh.
                RefreshPhotoCells();
            }
            Validate();
        }

        public override void CleanUp()
        {
            _photosSectionStack?.Children.Clear();
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }

        /// <summary>
        /// Builds the side-by-side take and pick buttons. It keeps their container in
        /// _selectionLayout so SwitchView can hide both at once.
        /// </summary>
        View CreatePhotoSelectionButtons()
        {
            _takePhotoButton = new MultyLineButton { 
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(8, 3),
                WidthRequest = 150,
                TextColor = Colors.DefaultButtonTextColor,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                Text = LocalizationStrings.TakePhoto,
                BackgroundColor = Colors.DarkBlue,
                ImageSource = ImageSource.FromFile("camera.png")
            };
            _takePhotoButton.Command = new Command(async() => { await ShowPhotoCaptureAsync(); });

            _selectPhotoButton = new MultyLineButton
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(8, 3),
                WidthRequest = 150,
                TextColor = Colors.DefaultButtonTextColor,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                Text = LocalizationStrings.Pick_Photo,
                BackgroundColor = Colors.DarkBlue,
                ImageSource = ImageSource.FromFile("camera.png")
            };
            _selectPhotoButton.Command = new Command(async () => { await ShowPhotoSelectionAsync(); });

            _selectionLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Padding = 8
            };
            _selectionLayout.Children.Add(_takePhotoButton);
            _selectionLayout.Children.Add(_selectPhotoButton);
            return _selectionLayout;
        }

        /// <summary>
        /// Sets IsTakingOrSelectingImage for the whole capture and resets it both on cancel and at
        /// the end.
        /// </summary>
        async Task ShowPhotoCaptureAsync()
        {
            NavPage.IsTakingOrSelectingImage = true;
            MediaFile mediaFile = await _photoHelperService.TakePhotoAsync();
            if (mediaFile == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }
            // A fixed 1.5 s wait dialog, then a 0.3 s pause, come before the description prompt is
            // shown.
            ShowWaitDialog(LocalizationStrings.PleaseWait);
            await Task.Delay(1500);
            DismissWaitDialog();
            await Task.Delay(300);
            var photoDescription = await GetPhotoDescriptionAsync();
            // MVIndex points at the last vehicle in the list. For example, with three vehicles it
            // is 2. On iOS the image URI comes from FileExtensions, and on other platforms it is
            // the media file path.
            var photoData = new PhotoData
            {
                ImageURI = Device.RuntimePlatform == Device.iOS ? await FileExtensions.GetIosImageForStorageUri(mediaFile): mediaFile.Path,
                ImageDescription = photoDescription,
                Index = _currentImageIndex,
                MVIndex = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count() - 1
            };
            SetupPhotoType(photoData);

            _currentPhoto = photoData;
            // Clearing before adding keeps only one photo in the collection.
            _photosToUploadCollection.Clear();
            _photosToUploadCollection.Add(photoData);

            // Online, the cell appears only when the "Uploading" completion message arrives.
            // Offline, the photo is queued in UnuploadedImageData and shown at once.
            if (WebServices.HasNetworkConnection())
            {
                WebServices.UploadMedia(MediaTypeEnumeration.Photo, photoData.ImageURI, _currentImageIndex++, photoData, photoData.ImageDescription);
            }
            else
            {
                ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photoData);
                AddPhotoToView(photoData);
            }
            NavPage.IsTakingOrSelectingImage = false;
        }

        /// <summary>
        /// Tags the photo with the side of the vehicle for the four vehicle-side questions. Any
        /// other question leaves ImageDataType as it was.
        /// </summary>
        void SetupPhotoType(PhotoData photo)
        {
            switch (DisplayedQuestion.QId)
            {
                case QuestionID.PhotoOfFrontVehicle:
                    photo.ImageDataType = ImageDataType.PhotoOfFrontVehicle;
                    break;
                case QuestionID.PhotoOfBackVehicle:
                    photo.ImageDataType = ImageDataType.PhotoOfBackVehicle;
                    break;
                case QuestionID.PhotoOfLeftVehicle:
                    photo.ImageDataType = ImageDataType.PhotoOfLeftVehicle;
                    break;
                case QuestionID.PhotoOfRightVehicle:
                    photo.ImageDataType = ImageDataType.PhotoOfRightVehicle;
                    break;
            }
        }

        /// <summary>
        /// The four licence and insurance questions get a fixed localized description. Any other
        /// question asks the user through a prompt that cannot be cancelled, and the typed text is
        /// returned as it is.
        /// </summary>
        async Task<string> GetPhotoDescriptionAsync()
        {
            var photoDescription = string.Empty;
            switch (_question.QId)
            {
                case QuestionID.PhotoOfDriversLicence:
                    photoDescription = LocalizationStrings.DriversLicenseFront;
                    break;
                case QuestionID.PhotoOfDriversLicenceBack:
                    photoDescription = LocalizationStrings.DriversLicenseBack;
                    break;
                case QuestionID.PhotoOfInsurance:
                    photoDescription = LocalizationStrings.InsuranceInformationFront;
                    break;
                case QuestionID.PhotoOfInsuranceBack:
                    photoDescription = LocalizationStrings.InsuranceInformationBack;
                    break;
                default:
                    var photoPrompt = await UserDialogs.Instance.PromptAsync(new PromptConfig()
                    {
                        Title = LocalizationStrings.AddImageDescriptionTitle,
                        Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                        IsCancellable = false,
                        OkText = LocalizationStrings.OK
                    });
                    photoDescription = photoPrompt.Text;
                    break;
            }
            return photoDescription;
        }
        /// <summary>
        /// Same flow as capture, with a 1 s pause instead of the wait dialog.
        /// </summary>
        async Task ShowPhotoSelectionAsync()
        {
            NavPage.IsTakingOrSelectingImage = true;
            MediaFile namedFile = await _photoHelperService.ChoosePhotoAsync();
            if (namedFile == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }
            await Task.Delay(1000);
            var imageUri = string.Empty;
            var photoDesription = await GetPhotoDescriptionAsync();
            imageUri = Helper.IsIOS ? await FileExtensions.GetIosImageForStorageUri(namedFile) : namedFile.Path;
            var localImgFilePath = imageUri;
            // On iOS the picked file is moved to the picked path with "temp/" removed. For
            // example, ".../temp/a.jpg" becomes ".../a.jpg", and that path becomes the stored URI.
            if (Helper.IsIOS == true)
            {
                string copyOriginalPath = namedFile.Path.Replace("temp/", "");
                FileHandler.MoveFile(localImgFilePath, copyOriginalPath);
                localImgFilePath = copyOriginalPath;
            }
            var photoData = new PhotoData
            {
                ImageURI = localImgFilePath,
                ImageDescription = photoDesription,
                MVIndex = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count() - 1
            };
            SetupPhotoType(photoData);
            _currentPhoto = photoData;
            _photosToUploadCollection.Add(photoData);
            // As with capture: online waits for the "Uploading" message before showing the cell,
            // offline queues and shows the photo immediately.
            if (WebServices.HasNetworkConnection())
            {
                WebServices.UploadMedia(MediaTypeEnumeration.Photo, photoData.ImageURI, _currentImageIndex++, photoData, photoData.ImageDescription);
            }
            else
            {
                ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photoData);
                AddPhotoToView(photoData);
            }

            NavPage.IsTakingOrSelectingImage = false;
        }


        /// <summary>
        /// Runs from the photo cell's remove action, only after the user confirms. Clearing the
        /// collection brings back the skip buttons and re-validates. The local file is deleted, the
        /// server copy is deleted only when an ID was assigned, and any matching offline queue
        /// entry is found by URI and dropped.
        /// </summary>
        async void RemovePhotoURL(string imagePath)
        {
            if (await NavPage.DisplayAlert(LocalizationStrings.Confirm, LocalizationStrings.PhotoDeleteConfirmation, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                _photosToUploadCollection.Clear();
                _photosSectionStack.Children.Clear();
                if (_currentPhoto != null)
                {
                    FileHandler.DeleteFile(_currentPhoto.ImageURI);
                    if (_currentPhoto.ID != default(long))
                    {
                        WebServices.DeleteMedia(MediaTypeEnumeration.Photo, _currentPhoto.ID.ToString());
                    }
                    var unuploadedImage = ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.FirstOrDefault(img => img.ImageURI == _currentPhoto.ImageURI);
                    if (unuploadedImage != null)
                    {
                        ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Remove(unuploadedImage);
                    }
                }
                _currentPhoto = null;
            }
        }

        /// <summary>
        /// Rebuilds the single cell on the main thread from _currentPhoto.
        /// </summary>
        void RefreshPhotoCells()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _photosSectionStack.Children.Clear();
                AddPhotoToView(_currentPhoto);
            });
        }
        /// <summary>
        /// Ignores null. The stack is cleared before adding, so at most one cell is ever shown.
        /// </summary>
        void AddPhotoToView(PhotoData photoData)
        {
            if (photoData != null)
            {
                var photoCell = new PhotoCell(photoData, true)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0)
                };
                photoCell.RemoveClicked = new Action<string>(RemovePhotoURL);
                _photosSectionStack.Children.Clear();
                _photosSectionStack.Children.Add(photoCell);
            }
        }
        /// <summary>
        /// While the no-damage button is visible, meaning no photo is in the collection, Next
        /// depends only on a non-blank description. Once a photo is present, Next depends only on
        /// _currentPhoto being set.
        /// </summary>
        void Validate()
        {
            if (_noDamageButton.IsVisible)
            {
                //if no damage button is visible, the thing to check is if the user has provided a description
                NavPage?.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(_descriptionTextEdit.Text));
                return;
            }
            NavPage?.SetNextButtonEnabled(_currentPhoto != null);
        }

    }
}
