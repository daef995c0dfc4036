/*
 * Lets the user attach trailer photos to the current vehicle of a shared report by taking or
 * picking an image, asking for a description and storing it in the report's image lists. With a
 * network connection the photo goes to an upload call and is drawn only when an "Uploading"
 * message reports completion with a server image ID. Without one it is queued as unuploaded and
 * drawn at once. Cells are rebuilt from the vehicle's trailer photo list, and each cell's remove
 * action deletes the photo from the device, the report and, when it has an ID, the server.
 */
using Acr.UserDialogs;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Utilities;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using System.Collections.Generic;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Contracts.Services;
using Prism.Ioc;
using System.IO;
using SafetyProduct.Cells;
using SafetyProduct.Data;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Resources;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class TrailerFotosQuestionView : QuestionView
    {
        /// <summary>
        /// Resolved from the application's container in the constructor and used only to take or
        /// choose a photo file.
        /// </summary>
        private readonly IPhotoHelperService _photoHelperService;

        /// <summary>
        /// Since this is one that needs to be loaded every time the page is called, StackLayout is better to use.
        /// </summary>
        private StackLayout _photosSectionStack;
        private Button _takePhotoButton;
        private Button _selectPhotoButton;
        /// <summary>
        /// Position passed to the upload call. RetrieveStoredAnswers sets it to the last stored
        /// photo's position, and each upload passes the current value and then increments it.
        /// </summary>
        private int _currentImageIndex;
        /// <summary>
        /// Collects each photo captured or chosen in this view, in addition to the report-wide
        /// lists.
        /// </summary>
        private List<PhotoData> _photosToUploadList = new List<PhotoData>();

        public TrailerFotosQuestionView(QuestionObject question) : base(question)
        {
            if (_photoHelperService == null)
            {
                _photoHelperService = (App.Current as App).Container.Resolve<IPhotoHelperService>();
            }
            contentLayout.Spacing = 15;

            // The button row is added first, so photo cells appear below it.
            contentLayout.Children.Add(CreatePhotoSelectionButtons());

            _photosSectionStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };
            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            contentLayout.Children.Add(_photosSectionStack);
            Content = contentLayout;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Upload progress and results arrive as "Uploading" messages carrying an UploadModel.
            // The subscription is removed again in OnDisappearing and CleanUp.
            MessagingCenter.Subscribe<UploadModel>(this, "Uploading", HandleUploading);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }

        /// <summary>
        /// While IsUploading is true a loading dialog is shown. A message with it false marks the
        /// upload of one photo as finished, and the finally block hides the dialog even if the
        /// lookup throws.
        /// </summary>
        private void HandleUploading(UploadModel model)
        {
            if (model.IsUploading)
            {
                UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingImage);
            }
            else
            {
                try
                {
                    // The finished upload is matched to the first trailer photo that still has no
                    // server ID (0) and is not queued offline. Offline photos also keep ID 0, so
                    // without the second test the completion could be given to a queued photo.
                    var photo = ReportData.SharedInstance.CurrentStatementData
                        .CurrentVehicleData.TrailerPhotoURLs?.FirstOrDefault(t => t.ID == 0
                            && !ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Any(u => u.ImageURI == t.ImageURI));
                    if (photo != null)
                    {
                        photo.ID = model.ImageID;
                        photo.ImageURI = model.FileName;
                        // Online photos are drawn here rather than in the capture methods, once
                        // the server ID and file name are known. The view change and the removal
                        // of the ID from ImageIds are posted to the main thread.
                        Device.BeginInvokeOnMainThread(() => {
                            AddPhotoToView(photo);
                            ReportData.SharedInstance.CurrentStatementData.ImageIds.Remove(
                                                (int)photo.ID);
                        });
                    }
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        public override async Task GetUserAnswer()
        {

        }

        /// <summary>
        /// Rebuilds cells from the stored trailer photos and moves the index to the last one; for
        /// example, three stored photos give index 2. The Next button is enabled whether or not any
        /// photo exists, so no photo is needed to move on.
        /// </summary>
        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            if (ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs.Any())
            {
                RefreshPhotoCells();
                _currentImageIndex = ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs.Count - 1;
            }
            NavPage.SetNextButtonEnabled(true);
        }

        /// <summary>
        /// Clears the drawn cells and drops the message subscription, the same unsubscribe as in
        /// OnDisappearing, for when the view is discarded.
        /// </summary>
        public override void CleanUp()
        {
            _photosSectionStack?.Children.Clear();
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
		}

        /// <summary>
        /// Both buttons share one style and sit side by side in a horizontal stack. Take runs
        /// ShowPhotoCapture, and pick runs ShowPhotoSelectionAsync.
        /// </summary>
        View CreatePhotoSelectionButtons()
        {
            _takePhotoButton = new MultyLineButton()
            {
                TextColor = SafetyProduct.Resources.Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.TakePhoto,
                BackgroundColor = SafetyProduct.Resources.Colors.DarkBlue,
                ImageSource = ("camera.png"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(8, 3),
                WidthRequest = 150,
                FontSize = SafetyProduct.Resources.Fonts.DefaultButtonFontSize,
                FontFamily = SafetyProduct.Resources.Fonts.DefaultButtonFont
            };
            _takePhotoButton.Command = new Command(ShowPhotoCapture);

            _selectPhotoButton = new MultyLineButton()
            {
                TextColor = SafetyProduct.Resources.Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.Pick_Photo,
                BackgroundColor = SafetyProduct.Resources.Colors.DarkBlue,
                ImageSource = ("camera.png"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(8, 3),
                WidthRequest = 150,
                FontSize = SafetyProduct.Resources.Fonts.DefaultButtonFontSize,
                FontFamily = SafetyProduct.Resources.Fonts.DefaultButtonFont
            };
            _selectPhotoButton.Command = new Command(async () => await ShowPhotoSelectionAsync());

            var grid = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Padding = 8
            };

            grid.Children.Add(_takePhotoButton);
            grid.Children.Add(_selectPhotoButton);

            return grid;
        }

        /// <summary>
        /// IsTakingOrSelectingImage is set for the whole capture and cleared on both exit paths,
        /// including a cancelled capture where the file is null.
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
            // A wait dialog of 1.5 s plus a further 0.3 s pause sit between closing the camera and
            // opening the description prompt.
            ShowWaitDialog(LocalizationStrings.PleaseWait);
            await Task.Delay(1500);
            DismissWaitDialog();
            await Task.Delay(300);

            // The prompt has no cancel option, so the description is always taken from its text,
            // which may be empty.
            var result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Title = LocalizationStrings.AddImageDescriptionTitle,
                Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                IsCancellable = false,
                OkText = LocalizationStrings.OK
            });

            // On iOS the stored URI comes from GetIosImageForStorageUri instead of the raw file
            // path. MVIndex points at the last vehicle in the list; for example, two vehicles give
            // 1.
            var photo = new PhotoData()
            {
                ImageURI = Device.RuntimePlatform == "iOS"
                        ? await file.GetIosImageForStorageUri()
                        : file.Path,
                ImageDescription = result.Text,
                Index = _currentImageIndex,
                MVIndex = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count() - 1,
                ImageDataType = ImageDataType.TrailerImages
            };
            // The photo joins all three lists before any upload, so it is part of the report even
            // while the upload is pending.
            _photosToUploadList.Add(photo);
            ReportData.SharedInstance.CurrentStatementData.AllImageData.Add(photo);
            ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs.Add(photo);
            if (WebServices.HasNetworkConnection())
            {
                // _currentImageIndex++ passes the current value and then increments it; for
                // example, index 2 uploads as 2 and the next photo gets 3. The cell is not drawn
                // here, because HandleUploading draws it on completion.
                WebServices.UploadMedia(MediaTypeEnumeration.Photo, photo.ImageURI, _currentImageIndex++, photo, photo.ImageDescription);
            }
            else
            {
                // Offline, the photo keeps ID 0, is listed as unuploaded and is drawn immediately.
                ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photo);
                AddPhotoToView(photo);
            }
            NavPage.IsTakingOrSelectingImage = false;
        }

        private async Task ShowPhotoSelectionAsync()
        {
            NavPage.IsTakingOrSelectingImage = true;
            var file = await _photoHelperService.ChoosePhotoAsync();
            if (file == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }
            await Task.Delay(1000);
            var result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Title = LocalizationStrings.AddImageDescriptionTitle,
                Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                IsCancellable = false,
                OkText = LocalizationStrings.OK
            });

            string iosPath = Helper.IsIOS ? await file.GetIosImageForStorageUri() : file.Path;

            // On iOS the storage image is moved to the chosen file's path with "temp/" removed,
            // and that new path becomes the URI; for example, "a/temp/b.jpg" becomes "a/b.jpg".
            if (Helper.IsIOS)
            {
                var pathToNewFile = file.Path.Replace("temp/", "");
                FileHandler.MoveFile(iosPath, pathToNewFile);
                iosPath = pathToNewFile;
            }

            var photo = new PhotoData()
            {
                ImageURI = iosPath,
                ImageDescription = result.Text,
                MVIndex = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Count() - 1,
                ImageDataType = ImageDataType.TrailerImages
            };
            _photosToUploadList.Add(photo);
            ReportData.SharedInstance.CurrentStatementData.AllImageData.Add(photo);
            ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs.Add(photo);
            // This is the same upload-or-queue branch as in ShowPhotoCapture.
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
        /// Set as each cell's remove action and receives that cell's image path. Nothing changes
        /// unless the user confirms.
        /// </summary>
        async void RemovePhotoURL(string imagePath)
        {
            var confirmed = await NavPage.DisplayAlert(
                LocalizationStrings.Confirm,
                LocalizationStrings.PhotoDeleteConfirmation,
                LocalizationStrings.Yes,
                LocalizationStrings.No);
            if (confirmed)
            {
                // The photo is looked up before the removals, so its URI and ID stay available for
                // the file and server deletions. RemoveAll drops every entry with the same URI, so
                // duplicates go as well.
                var photo = ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs?.FirstOrDefault(t => t.ImageURI == imagePath);
                ReportData.SharedInstance.CurrentStatementData.AllImageData.RemoveAll(t => t.ImageURI == imagePath);
                ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs.RemoveAll(t => t.ImageURI == imagePath);
                RefreshPhotoCells();
                if (photo != null)
                {
                    _selectPhotoButton.IsEnabled = true;
                    _takePhotoButton.IsEnabled = true;
                    FileHandler.DeleteFile(photo.ImageURI);
                    // ID 0 means the photo was never uploaded, so only photos with a server ID
                    // trigger the server delete. Any offline queue entry for the photo is removed
                    // too.
                    if (photo.ID != 0)
                    {
                        WebServices.DeleteMedia(MediaTypeEnumeration.Photo, photo.ID.ToString());
                    }
                    var img = ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.FirstOrDefault(img => img.ImageURI == photo.ImageURI);
                    if (img != null)
                        ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Remove(img);

                }
            }
        }

        /// <summary>
        /// Posted to the main thread, it clears the stack and adds one cell per stored trailer
        /// photo in list order.
        /// </summary>
        private void RefreshPhotoCells()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _photosSectionStack.Children.Clear();
                foreach (var photo in ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs)
                {
                    AddPhotoToView(photo);
                }
            });
        }

        /// <summary>
        /// A null photo is ignored. Each cell is removable, and its remove action calls
        /// RemovePhotoURL with the cell's path.
        /// </summary>
        private void AddPhotoToView(PhotoData photoData)
        {
            if (photoData != null)
            {
                var photoCell = new PhotoCell(photoData, isRemovable: true)
                {
                    Margin = new Thickness(20, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                photoCell.RemoveClicked = RemovePhotoURL;
                _photosSectionStack.Children.Add(photoCell);
            }
        }
    }
}
