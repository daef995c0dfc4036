/*
 * A Yes/No question view that, on Yes, lets the user attach photos by camera or gallery and keeps
 * them in the shared report data. The radio selection drives the visibility of the photo buttons
 * and photo stack, and `Validate` decides whether the Next button is enabled. New photos go into
 * this view's list, the citation lists chosen by question ID, and `AllImageData`. Online, they are
 * sent through `WebServices.UploadMedia` and shown only when an "Uploading" message reports
 * completion. Offline, they are queued in `UnuploadedImageData` and shown immediately.
 */
using Acr.UserDialogs;
using SafetyProduct.Cells;
using SafetyProduct.Contracts.Services;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Enums;
using SafetyProduct.Helpers.Extentions;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using Plugin.Media.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Prism.Ioc;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class YeNoPhotosQuestionView : QuestionView
    {
        /// <summary>
        /// Local list of photos for this question; rebuilt from the shared citation lists in
        /// `RetrieveStoredAnswers`, and the source for redrawing the photo stack in
        /// `RefreshPhotoCells`.
        /// </summary>
        private List<PhotoData> _photosToUploadList = new List<PhotoData>();
        private readonly IPhotoHelperService _photoHelperService;

        private readonly QuestionObject _question;
        private RadioSelection _answerSelection;
        private readonly StackLayout _photosSectionStack;
        private StackLayout _selectionLayout;
        private Button _takePhotoButton;
        private Button _selectPhotoButton;
        /// <summary>
        /// Index stamped on captured photos and passed to uploads; post-incremented only when an
        /// upload starts, so offline additions reuse the same value.
        /// </summary>
        private int _currentImageIndex;

        public YeNoPhotosQuestionView(QuestionObject question) : base(question)
        {
            // The readonly field is unassigned at this point, so the service is always resolved
            // from the application's Prism container here.
            if (_photoHelperService == null)
            {
                _photoHelperService = ((Prism.PrismApplicationBase)(Xamarin.Forms.Application.Current as App)).Container.Resolve<IPhotoHelperService>();
            }

            _question = question;
            contentLayout.Spacing = 15;

            // The button row is added before the photo stack, and `CreateUi` later inserts the
            // radio selection at position 0, giving the order radio, buttons, photos.
            contentLayout.Children.Add(CreatePhotoSelectionButtons());

            _photosSectionStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 5 };
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Children.Add(_photosSectionStack);
            Content = contentLayout;

            // `CreateUi` must run before `Validate` and `SetPhotoButtonVisibilityState`, because
            // both read `_answerSelection`; the latter also needs `_selectionLayout` from
            // `CreatePhotoSelectionButtons`.
            CreateUi();
            Validate();
            SetPhotoButtonVisibilityState();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Upload completion messages are only handled while the view is on screen;
            // `OnDisappearing` and `CleanUp` remove the subscription.
            MessagingCenter.Subscribe<UploadModel>(this, "Uploading", HandleUploading);
            Validate();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }

        private void CreateUi()
        {
            _answerSelection = new RadioSelection(_question.AvailableAnswers, StackOrientation.Horizontal)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };
            _answerSelection.ItemSelected += RadioSelectionSelected;
            contentLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Children.Insert(0, _answerSelection);
            SetRadioButtonState();
        }

        /// <summary>
        /// Maps the stored answer text to the radio index: "Yes" gives 0, "No" gives 1, and
        /// anything else, including no stored answer, gives -1 (nothing selected).
        /// </summary>
        private void SetRadioButtonState()
        {
            if (ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0], DisplayedQuestion.SpecialQuestionType) == YesNoDecisionEnumeration.Yes.ToString())
            {
                _answerSelection.SelectedIndex = 0;
            }
            else if (ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0], DisplayedQuestion.SpecialQuestionType) == YesNoDecisionEnumeration.No.ToString())
            {
                _answerSelection.SelectedIndex = 1;
            }
            else
            {
                _answerSelection.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Buttons and photos are shown only for index 0 (Yes); both No and no selection hide them.
        /// </summary>
        private void SetPhotoButtonVisibilityState()
        {
            if (_answerSelection.SelectedIndex != -1)
            {
                _selectionLayout.IsVisible = _answerSelection.SelectedIndex == 0;
                _photosSectionStack.IsVisible = _answerSelection.SelectedIndex == 0;
            }
            else
            {
                _selectionLayout.IsVisible = false;
                _photosSectionStack.IsVisible = false;
            }
        }

        private void RadioSelectionSelected(object sender, RadioSelectedArgs e)
        {
            SetPhotoButtonVisibilityState();
            Validate();
        }

        /// <summary>
        /// Next starts disabled and is re-enabled if No is selected, or Yes is selected with at
        /// least one photo, or a citation question has any selection. For example, Yes with an
        /// empty list on a citation question still enables Next. `NavPage` may be null, so both
        /// calls use `?.`.
        /// </summary>
        private void Validate()
        {
            NavPage?.SetNextButtonEnabled(false);
            if (_answerSelection.SelectedIndex == 1 ||
                (_answerSelection.SelectedIndex == 0 && _photosToUploadList.Any() ||
                (_question.QId == QuestionID.DidEmployeeReciveACitation || _question.QId == QuestionID.DidThirdPartyReciveACitation) && _answerSelection.SelectedIndex != -1))
            {
                NavPage?.SetNextButtonEnabled(true);
            }
        }

        /// <summary>
        /// While an upload runs a loading dialog is shown. On completion, the first local photo
        /// with ID 0 that is not queued as unuploaded is taken as the one just uploaded. It gets
        /// the server ID and file name, and is then shown and its ID removed from `ImageIds`.
        /// Offline photos also keep ID 0, which is why queued ones are excluded from the match.
        /// </summary>
        private void HandleUploading(UploadModel model)
        {
            if (model.IsUploading)
            {
                UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingImage);
            }
            else
            {
                var photo = _photosToUploadList.First(t => t.ID == 0
                    && !ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Any(u => u.ImageURI == t.ImageURI));
                photo.ID = model.ImageID;
                photo.ImageURI = model.FileName;
                UserDialogs.Instance.HideLoading();

                // Adding the cell touches the layout, so it is marshalled to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    AddPhotoToView(photo);
                    ReportData.SharedInstance.CurrentStatementData.ImageIds.Remove((int)photo.ID);
                });
            }
        }

        /// <summary>
        /// An answer is written only when a radio option is selected; the short delay comes before
        /// `ExecuteOnAnswer` hands control back through `NavPage`.
        /// </summary>
        public override async Task GetUserAnswer()
        {
            if (_answerSelection.SelectedIndex != -1)
            {
                ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], _answerSelection.SelectedIndex.ToYesNoString(), false, DisplayedQuestion.SpecialQuestionType);
            }

            await Task.Delay(300);
            DisplayedQuestion.ExecuteOnAnswer(NavPage);
        }

        /// <summary>
        /// Only the two citation questions restore photos, from their matching shared lists; for
        /// any other question ID the list stays empty.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            _photosToUploadList = new List<PhotoData>();

            switch (DisplayedQuestion.QId)
            {
                case QuestionID.DidEmployeeReciveACitation:
                    {
                        foreach (var citation in ReportData.SharedInstance.EmployeeCitationURLs)
                        {
                            _photosToUploadList.Add(citation);
                        }
                        break;
                    }
                case QuestionID.DidThirdPartyReciveACitation:
                    {
                        foreach (var citation in ReportData.SharedInstance.ThirdPartyCitationURLs)
                        {
                            _photosToUploadList.Add(citation);
                        }
                        break;
                    }
            }

            if (_photosToUploadList.Any())
            {
                RefreshPhotoCells();
                // With stored photos the index is set to the last position, e.g. 3 photos give 2;
                // the next upload is sent with 2 and leaves the field at 3.
                _currentImageIndex = _photosToUploadList.Count - 1;
            }
        }

        /// <summary>
        /// Detaches the radio handler, clears the photo cells and drops the "Uploading"
        /// subscription, so no further messages reach this view.
        /// </summary>
        public override void CleanUp()
        {
            _answerSelection.ItemSelected -= RadioSelectionSelected;
            _photosSectionStack?.Children.Clear();
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }

        /// <summary>
        /// Builds the camera and gallery buttons in one horizontal row; the row is kept in
        /// `_selectionLayout` so its visibility can follow the radio answer.
        /// </summary>
        private View CreatePhotoSelectionButtons()
        {
            _takePhotoButton = new MultyLineButton
            {
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.TakePhoto,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(8, 3),
                WidthRequest = 150,
                BackgroundColor = Colors.DarkBlue,
                ImageSource = "camera.png",
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont
            };
            _takePhotoButton.Command = new Command(ShowPhotoCapture);

            _selectPhotoButton = new MultyLineButton
            {
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.Pick_Photo,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(8, 3),
                WidthRequest = 150,
                BackgroundColor = Colors.DarkBlue,
                ImageSource = "camera.png",
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont
            };
            _selectPhotoButton.Command = new Command(ShowPhotoSelection);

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
        /// `IsTakingOrSelectingImage` stays true for the whole capture flow and is reset on both
        /// the cancel path and the normal end.
        /// </summary>
        private async void ShowPhotoCapture()
        {
            NavPage.IsTakingOrSelectingImage = true;

            var file = await _photoHelperService.TakePhotoAsync();
            if (file == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }

            // A wait dialog is shown for a fixed 1.5 seconds, then a further 300 ms pause follows
            // before the description prompt opens.
            ShowWaitDialog(LocalizationStrings.PleaseWait);
            await Task.Delay(1500);
            DismissWaitDialog();

            await Task.Delay(300);
            // The prompt cannot be cancelled, so `result.Text` is always taken as the description.
            PromptResult result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Title = LocalizationStrings.AddImageDescriptionTitle,
                Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                IsCancellable = false,
                OkText = LocalizationStrings.OK
            });

            var photo = new PhotoData
            {
                ImageURI = Device.RuntimePlatform == Device.iOS ? await file.GetIosImageForStorageUri() : file.Path,
                ImageDescription = result.Text,
                Index = _currentImageIndex,
                MVIndex = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count() - 1
            };

            // The photo type must be set before the photo is added to the shared lists, so every
            // list sees the citation type.
            SetupPhotoType(photo);
            AddDataToLists(photo);
            _photosToUploadList.Add(photo);
            ReportData.SharedInstance.CurrentStatementData.AllImageData.Add(photo);

            if (WebServices.HasNetworkConnection())
            {
                // No cell is added here; `HandleUploading` adds it once the "Uploading" message
                // reports the upload has finished.
                WebServices.UploadMedia(MediaTypeEnumeration.Photo, photo.ImageURI, _currentImageIndex++, photo, photo.ImageDescription);
            }
            else
            {
                // Offline photos are queued for later upload and shown immediately, keeping ID 0.
                ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photo);
                AddPhotoToView(photo);
            }

            NavPage.IsTakingOrSelectingImage = false;
        }

        /// <summary>
        /// Only the two citation questions set a type; other question IDs leave `ImageDataType`
        /// unchanged.
        /// </summary>
        private void SetupPhotoType(PhotoData photo)
        {
            switch (DisplayedQuestion.QId)
            {
                case QuestionID.DidEmployeeReciveACitation:
                    photo.ImageDataType = ImageDataType.DidEmployeeReciveACitation;
                    break;
                case QuestionID.DidThirdPartyReciveACitation:
                    photo.ImageDataType = ImageDataType.DidThirdPartyReciveACitation;
                    break;
            }
        }

        /// <summary>
        /// Same flow as `ShowPhotoCapture`, minus the wait dialog, with no `Index` or `MVIndex` set
        /// on the photo.
        /// </summary>
        private async void ShowPhotoSelection()
        {
            NavPage.IsTakingOrSelectingImage = true;

            var file = await _photoHelperService.ChoosePhotoAsync();
            if (file == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }

            await Task.Delay(1500);

            PromptResult result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Title = LocalizationStrings.AddImageDescriptionTitle,
                Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                IsCancellable = false,
                OkText = LocalizationStrings.OK
            });

            var imagePath = Helper.IsIOS ? await file.GetIosImageForStorageUri() : file.Path;
            // On iOS the image is moved from the storage URI to the picked path with "temp/"
            // removed, e.g. ".../temp/a.jpg" becomes ".../a.jpg", and that path is stored.
            if (Helper.IsIOS)
            {
                var path = file.Path.Replace("temp/", "");
                FileHandler.MoveFile(imagePath, path);
                imagePath = path;
            }
            var photo = new PhotoData
            {
                ImageURI = imagePath,
                ImageDescription = result.Text
            };

            SetupPhotoType(photo);
            AddDataToLists(photo);
            _photosToUploadList.Add(photo);
            ReportData.SharedInstance.CurrentStatementData.AllImageData.Add(photo);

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
        /// Any question ID other than the employee citation writes to the third-party citation
        /// list.
        /// </summary>
        private void AddDataToLists(PhotoData photo)
        {
            if (DisplayedQuestion.QId == QuestionID.DidEmployeeReciveACitation)
            {
                ReportData.SharedInstance.EmployeeCitationURLs.Add(photo);
            }
            else
            {
                ReportData.SharedInstance.ThirdPartyCitationURLs.Add(photo);
            }
        }

        /// <summary>
        /// Removes every entry with a matching URI, so duplicates of the same path all go.
        /// </summary>
        private void RemoveDataFromLists(string imagePath)
        {
            if (DisplayedQuestion.QId == QuestionID.DidEmployeeReciveACitation)
            {
                ReportData.SharedInstance.EmployeeCitationURLs.RemoveAll(photo => photo.ImageURI == imagePath);
            }
            else
            {
                ReportData.SharedInstance.ThirdPartyCitationURLs.RemoveAll(photo => photo.ImageURI == imagePath);
            }
        }

        /// <summary>
        /// Runs only after the user confirms. The photo is removed by URI from the local list,
        /// `AllImageData` and the citation list, and the cells are redrawn. If a local entry
        /// existed, the photo buttons are re-enabled and the local file is deleted. The server
        /// delete runs only for a nonzero ID, i.e. once an upload has assigned one. Any copy still
        /// queued as unuploaded is also removed.
        /// </summary>
        private async void RemovePhotoURL(string imagePath)
        {
            if (await NavPage.DisplayAlert(LocalizationStrings.Confirm, LocalizationStrings.PhotoDeleteConfirmation,
                LocalizationStrings.Yes, LocalizationStrings.No))
            {
                // The photo is captured before `RemoveAll`, because its URI and ID are still
                // needed after it leaves the list.
                var photo = _photosToUploadList.FirstOrDefault(t => t.ImageURI == imagePath);
                _photosToUploadList.RemoveAll(t => t.ImageURI == imagePath);

                ReportData.SharedInstance.CurrentStatementData.AllImageData.RemoveAll(t => t.ImageURI == imagePath);

                RemoveDataFromLists(imagePath);
                RefreshPhotoCells();

                if (photo != null)
                {
                    _selectPhotoButton.IsEnabled = true;
                    _takePhotoButton.IsEnabled = true;
                    FileHandler.DeleteFile(photo.ImageURI);

                    if (photo.ID != 0)
                        WebServices.DeleteMedia(MediaTypeEnumeration.Photo, photo.ID.ToString());

                    var unuploadedPhotoCopy = ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.FirstOrDefault(img => img.ImageURI == photo.ImageURI);
                    if (unuploadedPhotoCopy != null)
                    {
                        ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Remove(unuploadedPhotoCopy);
                    }
                }
            }

            // This check runs whether or not the deletion was confirmed, and disables Next
            // whenever no photos remain.
            if (_photosToUploadList.Count == 0)
            {
                NavPage.SetNextButtonEnabled(false);
            }
        }

        /// <summary>
        /// Redraws the stack from `_photosToUploadList` on the main thread, so a removal or restore
        /// is reflected in full.
        /// </summary>
        private void RefreshPhotoCells()
        {
            // We are going to have to rebuild our photo stack. To do this, remove all previous elements.
            Device.BeginInvokeOnMainThread(() =>
            {
                _photosSectionStack.Children.Clear();

                foreach (var photo in _photosToUploadList)
                {
                    AddPhotoToView(photo);
                }
            });
        }

        /// <summary>
        /// Null photo data is ignored. The cell's remove callback calls `RemovePhotoURL`, whose
        /// string argument is matched against `ImageURI`.
        /// </summary>
        private void AddPhotoToView(PhotoData photoData)
        {
            if (photoData != null)
            {
                var photoCell = new PhotoCell(photoData, true)
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(20, 0),
                    RemoveClicked = RemovePhotoURL
                };

                _photosSectionStack.Children.Add(photoCell);
            }
        }
    }
}
