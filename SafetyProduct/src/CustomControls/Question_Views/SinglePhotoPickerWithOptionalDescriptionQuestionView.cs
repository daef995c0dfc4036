/*
 * Presents a question that is answered either with one photo, taken with the camera or picked from
 * the gallery, or with a typed description when the user says no photo can be added. The two
 * buttons lead to ShowPhotoCaptureAsync or ShowPhotoSelectionAsync, which get the file and a
 * description and build a PhotoData. That photo is uploaded when a network connection exists, or
 * else queued in the statement's unuploaded images and shown at once. Upload progress arrives as
 * "Uploading" messages, subscribed only while the view is on screen, and HandleUploading fills in
 * the server ID and shows the photo cell. GetUserAnswer writes the photo under AnswerKeys[0] and
 * the description under AnswerKeys[1], and Validate enables Next only when the active mode has
 * input.
 */
using Xamarin.Forms;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Cells;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Enums;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using System.IO;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Prism.Ioc;
using Acr.UserDialogs;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class SinglePhotoPickerWithOptionalDescriptionQuestionView : QuestionView
    {
        private readonly IPhotoHelperService _photoHelperService;
        private StackLayout _photosSectionStack;
        /// <summary>
        /// The photo that is the answer: GetUserAnswer stores it, HandleUploading fills in its
        /// server ID, and Validate checks it for null in photo mode.
        /// </summary>
        private PhotoData _currentPhoto;
        /// <summary>
        /// Its changes drive the visibility of the "can't add photo" button and the clearing of the
        /// description through PhotosCollectionChanged.
        /// </summary>
        private ObservableCollection<PhotoData> _photosToUploadCollection;
        private MultyLineButton _takePhotoButton, _selectPhotoButton;
        /// <summary>
        /// Passed to UploadMedia and incremented only on the online upload path, so offline photos
        /// do not advance it.
        /// </summary>
        private int _currentImageIndex;

        private StackLayout _selectionLayout;

        private Button _iCantTakePhotoButton;

        private ExpandableEditor _descriptionTextEdit;
        private QuestionObject _question;

        /// <summary>
        /// True when the description editor is the answer instead of a photo; SwitchView flips it
        /// and Validate reads it.
        /// </summary>
        public bool IsTextMode { get; set; }

        public SinglePhotoPickerWithOptionalDescriptionQuestionView(QuestionObject question) : base(question)
        {
            // Takes the photo service from the application's container, so this cast requires
            // Application.Current to be the App type.
            if (_photoHelperService == null)
            {
                _photoHelperService = (Application.Current as App).Container.Resolve<IPhotoHelperService>();
            }

            _question = question;

            // The handler is attached before CreateUi, so any change to the collection assumes the
            // button and editor created there already exist.
            _photosToUploadCollection = new ObservableCollection<PhotoData>();
            _photosToUploadCollection.CollectionChanged += PhotosCollectionChanged;

            CreateUi();
            // Sets the Next button for the empty starting state, which disables it in photo mode
            // while _currentPhoto is still null.
            Validate();
        }

        private void PhotosCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // After Clear followed by Add, this runs twice: with a count of 0 the button shows,
            // and then with a count of 1 it hides again.
            _iCantTakePhotoButton.IsVisible = _photosToUploadCollection.Count() == 0;
            // A present photo wins over typed text, and clearing the text raises TextChanged,
            // which runs Validate again.
            _descriptionTextEdit.Text = _photosToUploadCollection.Count() > 0 ? string.Empty : _descriptionTextEdit.Text;
            Validate();
        }

        private void CreateUi()
        {
            contentLayout.Spacing = 15;
            contentLayout.Children.Add(CreatePhotoSelectionButtons());

            _photosSectionStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };

            _iCantTakePhotoButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                CornerRadius = 8,
                Padding = 10,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.CantAddPhoto,
                BackgroundColor = Colors.DarkBlue,
                Margin = new Thickness(16, 0, 16, 0),
            };
            // The button does not set a mode directly; each press toggles between photo mode and
            // text mode through SwitchView.
            _iCantTakePhotoButton.Command = new Command(CantTakePhotoButtonOnClicked);
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Children.Add(_photosSectionStack);
            contentLayout.Children.Add(_iCantTakePhotoButton);

            _descriptionTextEdit = new ExpandableEditor
            {
                Placeholder = LocalizationStrings.Description,
                IsVisible = false,
                TextColor = App.LookupColor("BlueTextColor"),
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                Margin = new Thickness(16, 0, 16, 0),
            };
            // Re-checks on every keystroke, so in text mode Next turns on as soon as the text is
            // no longer blank.
            _descriptionTextEdit.TextChanged += (o, e) => Validate();
            contentLayout.Children.Add(_descriptionTextEdit);

            Content = contentLayout;
        }

        private void NoDamageButtonOnClicked()
        {
            if (IsTextMode)
            {
                _descriptionTextEdit.Text = LocalizationStrings.NodamageForThisView;
            }
        }

        private void CantTakePhotoButtonOnClicked()
        {
            SwitchView(IsTextMode);

            Validate();
        }

        /// <summary>
        /// Takes the current mode and switches to the other one, so passing false enters text mode
        /// and passing true returns to photo mode. In text mode the capture buttons and photo strip
        /// are hidden, the editor is shown, and the button offers to go back to photos.
        /// </summary>
        private void SwitchView(bool isTextMode)
        {
            if (isTextMode)
            {
                _selectionLayout.IsVisible = true;

                _iCantTakePhotoButton.Text = LocalizationStrings.CantAddPhoto;
                _descriptionTextEdit.IsVisible = false;
                _photosSectionStack.IsVisible = true;

                IsTextMode = false;
            }
            else
            {
                _selectionLayout.IsVisible = false;
                _photosSectionStack.IsVisible = false;
                _iCantTakePhotoButton.Text = LocalizationStrings.ICanAddPhoto;
                _descriptionTextEdit.IsVisible = true;

                IsTextMode = true;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Paired with the unsubscribe in OnDisappearing, so upload messages reach this view
            // only while it is visible.
            MessagingCenter.Subscribe<UploadModel>(this, "Uploading", (model) => HandleUploading(model));
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }

        /// <summary>
        /// A null model just hides the loading dialog. IsUploading true shows it. Any other message
        /// is treated as a finished upload of _currentPhoto, whose ID and URI are then replaced by
        /// the server's values.
        /// </summary>
        void HandleUploading(UploadModel model)
        {
            if (model != null)
            {
                if (model.IsUploading)
                    UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingImage);
                else
                {
                    _currentPhoto.ID = model.ImageID;
                    _currentPhoto.ImageURI = model.FileName;

                    UserDialogs.Instance.HideLoading();

                    // Building the cell touches the view tree, so it is posted to the main thread
                    // along with the validation that depends on the new state.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AddPhotoToView(_currentPhoto);
                        Validate();
                    });

                    // Drops the new image's ID from the statement's ImageIds list, casting the
                    // long ID to int.
                    ReportData.SharedInstance.CurrentStatementData.ImageIds.Remove((int)_currentPhoto.ID);
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Stores the PhotoData object itself (null when there is none) and an answer string that
        /// is empty when there is no photo or its ID is still 0, as it is for a photo queued
        /// offline. For example, ID 42 is saved as "42".
        /// </summary>
        public override async Task GetUserAnswer()
        {
            ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.PhotoURLs[DisplayedQuestion.AnswerKeys[0]] = _currentPhoto;
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], _currentPhoto == null || _currentPhoto.ID == 0 ? string.Empty : _currentPhoto.ID.ToString(), false, DisplayedQuestion.SpecialQuestionType);
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[1], _descriptionTextEdit.Text, false, DisplayedQuestion.SpecialQuestionType);

            // Only after both answers are written is control handed to the question's own answer
            // action, together with the navigation page.
            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            // The description is restored first so that a non-blank stored text can put the view
            // into text mode before the photo is looked up.
            _descriptionTextEdit.Text = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[1], DisplayedQuestion.SpecialQuestionType);

            if (!string.IsNullOrWhiteSpace(_descriptionTextEdit.Text))
            {
                SwitchView(false);
            }

            // TryGetValue sets _currentPhoto to null when the key is missing, so an earlier photo
            // does not survive a restore that has none.
            ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.PhotoURLs.TryGetValue(DisplayedQuestion.AnswerKeys[0], out _currentPhoto);

            if (_currentPhoto != null)
            {
                // Clear and then Add each fire PhotosCollectionChanged, and the Add clears the
                // editor text that was restored just above.
                _photosToUploadCollection.Clear();
                _photosToUploadCollection.Add(_currentPhoto);
                RefreshPhotoCells();
            }

            Validate();
        }

        /// <summary>
        /// Empties the photo strip and drops the upload subscription even if OnDisappearing has not
        /// run.
        /// </summary>
        public override void CleanUp()
        {
            _photosSectionStack?.Children.Clear();
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }

        private View CreatePhotoSelectionButtons()
        {
            _takePhotoButton = new MultyLineButton
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(8, 3),
                WidthRequest = 150,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.TakePhoto,
                BackgroundColor = Colors.DarkBlue,
                ImageSource = "camera.png"
            };

            _takePhotoButton.Command = new Command(async () => await ShowPhotoCaptureAsync());

            _selectPhotoButton = new MultyLineButton
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(8, 3),
                WidthRequest = 150,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.Pick_Photo,
                BackgroundColor = Colors.DarkBlue,
                ImageSource = "camera.png"
            };

            _selectPhotoButton.Command = new Command(async () => await ShowPhotoSelectionAsync());

            // This layout is the part hidden in text mode, so both capture buttons disappear
            // together.
            _selectionLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Padding = 8,
                Children =
                        {
                            _takePhotoButton,
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                Children =
                                {
                                    _selectPhotoButton,
                                },
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            }
                        }
            };

            return _selectionLayout;
        }

        private async Task ShowPhotoCaptureAsync()
        {
            // The flag stays set for the whole capture, and both exits clear it: the early return
            // on a cancelled capture and the end of the method.
            NavPage.IsTakingOrSelectingImage = true;
            MediaFile file = await _photoHelperService.TakePhotoAsync();

            if (file == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }

            // A fixed 1.5 second wait dialog and a 0.3 second pause pass before the description
            // prompt opens.
            ShowWaitDialog(LocalizationStrings.PleaseWait);
            await Task.Delay(1500);
            DismissWaitDialog();
            await Task.Delay(300);

            var photoDescription = await GetPhotoDescriptionAsync();

            var photo = new PhotoData
            {
                ImageURI = Device.RuntimePlatform == Device.iOS ? await file.GetIosImageForStorageUri() : file.Path,
                ImageDescription = photoDescription,
                Index = _currentImageIndex,
                MVIndex = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count() - 1
            };
            SetupPhotoType(photo);
            _currentPhoto = photo;
            
            // Capture replaces any earlier photo, so the collection ends up holding exactly this
            // one.
            _photosToUploadCollection.Clear();
            _photosToUploadCollection.Add(photo);

            if (WebServices.HasNetworkConnection())
            {
                // When online, the cell is not added here; it appears when HandleUploading
                // receives the finished upload message.
                WebServices.UploadMedia(MediaTypeEnumeration.Photo, photo.ImageURI, _currentImageIndex++, photo, photo.ImageDescription);
            }
            else
            {
                // When offline, the photo is queued for a later upload and shown right away,
                // keeping its default ID of 0.
                ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photo);
                AddPhotoToView(photo);
            }

            NavPage.IsTakingOrSelectingImage = false;
        }

        /// <summary>
        /// Maps five photo question IDs to the matching image type. For any other question the
        /// photo's ImageDataType is left as it was created.
        /// </summary>
        private void SetupPhotoType(PhotoData photo)
        {
            switch (DisplayedQuestion.QId)
            {
                case QuestionID.PhotoOfVin:
                    photo.ImageDataType = ImageDataType.PhotoOfVin;
                    break;
                case QuestionID.PhotoOfInsurance:
                    photo.ImageDataType = ImageDataType.PhotoOfInsurance;
                    break;
                case QuestionID.PhotoOfDriversLicence:
                    photo.ImageDataType = ImageDataType.PhotoOfDriversLicence;
                    break;
                case QuestionID.PhotoOfDriversLicenceBack:
                    photo.ImageDataType = ImageDataType.PhotoOfDriversLicenceBack;
                    break;
                case QuestionID.PhotoOfInsuranceBack:
                    photo.ImageDataType = ImageDataType.PhotoOfInsuranceBack;
                    break;
            }
        }

        /// <summary>
        /// The driver's licence and insurance front and back questions get fixed localized labels
        /// with no prompt. Every other question, PhotoOfVin included, asks the user for text in a
        /// dialog that cannot be cancelled.
        /// </summary>
        private async Task<string> GetPhotoDescriptionAsync()
        {
            var description = string.Empty;
            switch (_question.QId)
            {
                case QuestionID.PhotoOfDriversLicence:
                    description = LocalizationStrings.DriversLicenseFront;
                    
                    break;
                case QuestionID.PhotoOfDriversLicenceBack:
                    description = LocalizationStrings.DriversLicenseBack;
                    
                    break;
                case QuestionID.PhotoOfInsurance:
                    description = LocalizationStrings.InsuranceInformationFront;
                    
                    break;
                case QuestionID.PhotoOfInsuranceBack:
                    description = LocalizationStrings.InsuranceInformationBack;
                    
                    break;
                default:
                    description = (await UserDialogs.Instance.PromptAsync(new PromptConfig()
                    {
                        Title = LocalizationStrings.AddImageDescriptionTitle,
                        Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                        IsCancellable = false,
                        OkText = LocalizationStrings.OK
                    })).Text;
                    break;
            }

            return description;
        }

        private async Task ShowPhotoSelectionAsync()
        {
            NavPage.IsTakingOrSelectingImage = true;
            MediaFile file = await _photoHelperService.ChoosePhotoAsync();

            if (file == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }

            // Waits one second after picking before the description prompt opens.
            await Task.Delay(1000);
            var photoDesription = await GetPhotoDescriptionAsync();
            string imgPath = Helper.IsIOS ? await file.GetIosImageForStorageUri() : file.Path;

            // On iOS the stored image is moved to the picked file's path with "temp/" removed, so
            // ".../temp/a.jpg" becomes ".../a.jpg", and the photo keeps that new path.
            if (Helper.IsIOS)
            {
                var newPath = file.Path.Replace("temp/", "");
                FileHandler.MoveFile(imgPath, newPath);
                imgPath = newPath;
            }

            var photo = new PhotoData
            {
                ImageURI = imgPath,
                ImageDescription = photoDesription,
                MVIndex = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count() - 1
            };
            SetupPhotoType(photo);
            _currentPhoto = photo;
            // Unlike capture, the collection is not cleared first, so it can hold more than one
            // entry while only _currentPhoto is used as the answer.
            _photosToUploadCollection.Add(photo);

            if (WebServices.HasNetworkConnection())
            {
                WebServices.UploadMedia(MediaTypeEnumeration.Photo, photo.ImageURI, _currentImageIndex++, photo, photo.ImageDescription);
            }
            else
            {
                ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photo);
                AddPhotoToView(photo);
            }

            NavPage.IsTakingOrSelectingImage = false;
        }

        /// <summary>
        /// Runs only after the user confirms. It clears both the collection and the strip, deletes
        /// the local file, removes the stored answer, and deletes the server copy when an ID was
        /// assigned.
        /// </summary>
        private async void RemovePhotoURL(string imagePath)
        {
            if (await NavPage.DisplayAlert(LocalizationStrings.Confirm, LocalizationStrings.PhotoDeleteConfirmation, LocalizationStrings.Yes, LocalizationStrings.No))
            {
                _photosToUploadCollection.Clear();
                _photosSectionStack.Children.Clear();
                if (_currentPhoto != null)
                {
                    FileHandler.DeleteFile(_currentPhoto.ImageURI);
                    ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.PhotoURLs?.Remove(DisplayedQuestion.AnswerKeys[0]);
                    if (_currentPhoto.ID != default(long))
                    {
                        WebServices.DeleteMedia(MediaTypeEnumeration.Photo, _currentPhoto.ID.ToString());
                    }
                    // Offline photos are found in the upload queue by their URI, because they have
                    // no ID yet.
                    var photoToRemove = ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.FirstOrDefault(img => img.ImageURI == _currentPhoto.ImageURI);

                    if (photoToRemove != null)
                    {
                        ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Remove(photoToRemove);
                    }
                }

                // With the photo gone, Validate disables Next in photo mode.
                _currentPhoto = null;
                Validate();
            }
        }

        private void RefreshPhotoCells()
        {
            // Posted to the main thread because it is called from RetrieveStoredAnswers and
            // rebuilds the visible strip.
            Device.BeginInvokeOnMainThread(() =>
            {
                _photosSectionStack.Children.Clear();
                AddPhotoToView(_currentPhoto);
            });

        }

        /// <summary>
        /// A null photo is ignored. Otherwise any existing cell is replaced, so the strip shows at
        /// most one photo, and the cell's remove action is wired to RemovePhotoURL.
        /// </summary>
        private void AddPhotoToView(PhotoData photoData)
        {
            if (photoData != null)
            {
                var photoCtrl = new PhotoCell(photoData, true)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0)
                };
                photoCtrl.RemoveClicked = RemovePhotoURL;

                _photosSectionStack.Children.Clear();
                _photosSectionStack.Children.Add(photoCtrl);
            }
        }

        /// <summary>
        /// Public so the answer state can be re-checked from outside. It does nothing while NavPage
        /// is null, which is the case before the view is attached.
        /// </summary>
        public void Validate()
        {
            if (IsTextMode)
            {
                NavPage?.SetNextButtonEnabled(!string.IsNullOrWhiteSpace(_descriptionTextEdit.Text));
            }
            else
            {
                NavPage?.SetNextButtonEnabled(_currentPhoto != null);
            }
        }
    }
}
