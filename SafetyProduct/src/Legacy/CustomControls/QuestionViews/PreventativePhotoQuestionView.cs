/*
 * Provides a question view where users take or pick photos, add a caption to each, and manage the
 * resulting list of photo cells. Photos live in the shared ReportData lists, and this view's cells
 * are rebuilt from ReportData.SharedInstance.CAPAPhotoURLs. When online, a new photo is queued
 * through WebServices.UploadMedia, and its cell appears only after an "Uploading" message reports
 * completion. When offline, the photo goes to UnuploadedImageData and shows at once. OnAppearing
 * must run before uploads finish, because the message subscription is created there and dropped in
 * OnDisappearing and CleanUp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media.Abstractions;
using Prism.Ioc;
using SafetyProduct.Cells;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class PreventativePhotoQuestionView : QuestionView
    {
        /// <summary>
        /// Resolved from the application's Prism container in the constructor; used for both camera
        /// capture and gallery picking.
        /// </summary>
        readonly IPhotoHelperService _photoHelperService;

        StackLayout _photosSectionStack;
        MultyLineButton _takePhotoButton;
        MultyLineButton _selectPhotoButton;
        /// <summary>
        /// Index given to the next new photo and passed to UploadMedia. RetrieveStoredAnswers seeds
        /// it from the stored photo count, and online uploads advance it.
        /// </summary>
        int _currentImageIndex;
        List<PhotoData> _photosToUploadList = new List<PhotoData>();

        public PreventativePhotoQuestionView (QuestionObject question) : base (question)
        {
            if (_photoHelperService == null)
            {
                // The readonly field can only be set in a constructor, so the null check always
                // passes here and the service is resolved once per view.
                _photoHelperService = ((App) Application.Current).Container.Resolve<IPhotoHelperService>();
            }

            contentLayout.Spacing = 15;

            // The button row is added before the photo stack, so the buttons stay above the photo
            // list.
            contentLayout.Children.Add (CreatePhotoSelectionButtons ());

            // Photos section
            _photosSectionStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            contentLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            //Photos
            contentLayout.Children.Add (_photosSectionStack);

            // finally, set the content
            this.Content = contentLayout;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Upload progress comes back as UploadModel messages. Without this subscription an
            // online photo would never get its cell or its server ID.
            MessagingCenter.Subscribe<UploadModel>(this, "Uploading", HandleUploading);

            NavPage.SetDynamicNextOrSummaryPage(false);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Unsubscribing when the view disappears keeps the MessagingCenter from invoking a
            // view that is no longer on screen.
            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }

        /// <summary>
        /// A message with IsUploading true shows the loading dialog. Any other message is treated
        /// as completion for the most recently added photo, which receives the server ID and file
        /// name from the message.
        /// </summary>
        void HandleUploading(UploadModel model)
        {
            if (model.IsUploading)
            {
                UserDialogs.Instance.ShowLoading(LocalizationStrings.UploadingImage);
            }
            else
            {
                PhotoData photo = null;

                try
                {
                    // Uses the last list entry because both add paths append the new photo to the
                    // end before starting the upload.
                    photo = ReportData.SharedInstance.CAPAPhotoURLs?.LastOrDefault();
                    if (photo != null)
                    {
                        photo.ID = model.ImageID;
                        photo.ImageURI = model.FileName;

                        // Cell creation touches the UI, so it is marshalled to the main thread,
                        // since the message may not arrive on it.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            AddPhotoToView(photo);
                            ReportData.SharedInstance.CurrentStatementData.ImageIds.Remove((int)photo.ID);
                        });
                    }
                }
                finally
                {
                    // In finally so the loading dialog is dismissed even if assigning the ID or
                    // file name throws.
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        /// <summary>
        /// Intentionally empty here; answers are written to ReportData as photos are added and
        /// removed.
        /// </summary>
        public override async Task GetUserAnswer()
        {
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            // With no list at all, the method returns early and the Next button is not enabled.
            if (ReportData.SharedInstance.CAPAPhotoURLs == null)
            {
                return;
            }

            if (ReportData.SharedInstance.CAPAPhotoURLs.Any())
            {
                RefreshPhotoCells();
                // For example, with 3 stored photos the next index becomes 2.
                _currentImageIndex = ReportData.SharedInstance.CAPAPhotoURLs.Count - 1;
            }

            // Reached for both an empty and a non-empty list, so no photo is required to move on.
            NavPage.SetNextButtonEnabled(true);
        }

        /// <summary>
        /// Clears the cells and drops the subscription as well, covering teardown where
        /// OnDisappearing might not run.
        /// </summary>
        public override void CleanUp()
        {
            _photosSectionStack?.Children.Clear();

            MessagingCenter.Unsubscribe<UploadModel>(this, "Uploading");
        }

        View CreatePhotoSelectionButtons()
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

            // The commands await the async flows, so errors surface inside the command rather than
            // at construction time.
            _takePhotoButton.Command = new Command(async () =>
            {
                await ShowPhotoCaptureAsync();
            });

            _selectPhotoButton = new MultyLineButton
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = 8,
                WidthRequest = 150,
                FontSize = Fonts.DefaultButtonFontSize,
                FontFamily = Fonts.DefaultButtonFont,
                TextColor = Colors.DefaultButtonTextColor,
                Text = LocalizationStrings.Pick_Photo,
                BackgroundColor = Colors.DarkBlue,
                ImageSource = "camera.png"
            };

            _selectPhotoButton.Command = new Command(async () =>
            {
                await ShowPhotoSelectionAsync();
            });

            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Padding = 8
            };

            buttonLayout.Children.Add(_takePhotoButton);
            buttonLayout.Children.Add(_selectPhotoButton);

            return buttonLayout;
        }

        /// <summary>
        /// Camera flow: capture, pause behind a wait dialog, prompt for a caption, record the photo
        /// in the shared lists, then upload it or keep it for later.
        /// </summary>
        async Task ShowPhotoCaptureAsync()
        {
            // The flag stays set for the whole flow and is cleared on both the cancel path and the
            // normal end.
            NavPage.IsTakingOrSelectingImage = true;
            MediaFile file = await _photoHelperService.TakePhotoAsync();

            // A null file means the user cancelled the camera.
            if (file == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }

            ShowWaitDialog(LocalizationStrings.PleaseWait);

            await Task.Delay(TimeSpan.FromSeconds(1.5));

            DismissWaitDialog();

            // Short gap between dismissing one dialog and opening the prompt, so the two dialogs
            // do not overlap.
            await Task.Delay(TimeSpan.FromMilliseconds(300));

            // The prompt cannot be cancelled, so result.Text always holds the user's entry,
            // possibly empty.
            PromptResult result = await UserDialogs.Instance.PromptAsync(new PromptConfig {
                Title = LocalizationStrings.AddImageDescriptionTitle,
                Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                IsCancellable = false,
                OkText = LocalizationStrings.OK
            });

            ImageDataType photoDataType = ImageDataType.CAPAImage;

            PhotoData photoData = new PhotoData
            {
                ImageURI = Device.RuntimePlatform == Device.iOS ? await file.GetIosImageForStorageUri() : file.Path,
                ImageDescription = result.Text,
                Index = _currentImageIndex,
                ImageDataType = photoDataType
            };

            // Added to the shared lists before the upload starts, so HandleUploading's
            // LastOrDefault finds this photo.
            ReportData.SharedInstance.CAPAPhotoURLs.Add(photoData);

            ReportData.SharedInstance.CurrentStatementData.AllImageData.Add(photoData);

            _photosToUploadList.Add(photoData);

            if (WebServices.HasNetworkConnection())
            {
                // The post-increment passes the current index and then advances it. With an index
                // of 2, UploadMedia receives 2 and the field becomes 3.
                WebServices.UploadMedia(
                    MediaTypeEnumeration.Photo,
                    photoData.ImageURI,
                    _currentImageIndex++,
                    photoData,
                    photoData.ImageDescription);

                if (!ReportData.SharedInstance.CurrentStatementData.AllImageData.Contains(photoData))
                    ReportData.SharedInstance.CurrentStatementData.AllImageData.Add(photoData);
            }
            else
            {
                // Offline photos are shown immediately because no upload-complete message will
                // arrive for them.
                ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photoData);

                AddPhotoToView(photoData);
            }

            NavPage.IsTakingOrSelectingImage = false;
        }

        /// <summary>
        /// Same flow as ShowPhotoCaptureAsync, for a gallery pick: a shorter pause, no wait dialog
        /// and no Index on the PhotoData.
        /// </summary>
        async Task ShowPhotoSelectionAsync()
        {
            NavPage.IsTakingOrSelectingImage = true;
            MediaFile file = await _photoHelperService.ChoosePhotoAsync();

            if (file == null)
            {
                NavPage.IsTakingOrSelectingImage = false;
                return;
            }

            await Task.Delay(TimeSpan.FromSeconds(1));

            PromptResult result = await UserDialogs.Instance.PromptAsync(new PromptConfig {
                Title = LocalizationStrings.AddImageDescriptionTitle,
                Placeholder = LocalizationStrings.AddImageDescriptionPlaceholder,
                IsCancellable = false,
                OkText = LocalizationStrings.OK
            });

            string path = Helper.IsIOS ? await file.GetIosImageForStorageUri() : file.Path;

            if (Helper.IsIOS)
            {
                // On iOS the file is moved out of the "temp/" folder, for example ".../temp/a.jpg"
                // becomes ".../a.jpg", and the new location is stored as ImageURI.
                var newPath = file.Path.Replace("temp/", "");

                FileHandler.MoveFile(path, newPath);

                path = newPath;
            }

            PhotoData photoData = new PhotoData
            {
                ImageURI = path,
                ImageDescription = result.Text,
                ImageDataType = ImageDataType.CAPAImage
            };

            ReportData.SharedInstance.CAPAPhotoURLs.Add(photoData);
            _photosToUploadList.Add (photoData);

            ReportData.SharedInstance.CurrentStatementData.AllImageData.Add(photoData);

            if (WebServices.HasNetworkConnection())
            {
                WebServices.UploadMedia(
                    MediaTypeEnumeration.Photo,
                    photoData.ImageURI,
                    _currentImageIndex++,
                    photoData,
                    photoData.ImageDescription);

                if (!ReportData.SharedInstance.CurrentStatementData.AllImageData.Contains(photoData))
                    ReportData.SharedInstance.CurrentStatementData.AllImageData.Add(photoData);
            }
            else
            {
                ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Add(photoData);
                AddPhotoToView(photoData);
            }

            NavPage.IsTakingOrSelectingImage = false;
        }

        /// <summary>
        /// Runs when a cell's remove action fires with that cell's image path. Nothing happens
        /// unless the user confirms.
        /// </summary>
        async void RemovePhotoURL(string imagePath)
        {
            var delete = await NavPage.DisplayAlert(LocalizationStrings.Confirm,
                LocalizationStrings.PhotoDeleteConfirmation, LocalizationStrings.Yes, LocalizationStrings.No);

            if (delete)
            {
                // The match is captured before RemoveAll runs, so its ID and URI are still
                // available for file and server deletion.
                var photo = ReportData.SharedInstance.CAPAPhotoURLs?.FirstOrDefault(t => t.ImageURI == imagePath);

                // RemoveAll drops every entry with that path, so duplicate paths are all removed
                // together.
                ReportData.SharedInstance.CAPAPhotoURLs?.RemoveAll(t => t.ImageURI == imagePath);
                ReportData.SharedInstance.CurrentStatementData?.AllImageData?.RemoveAll(t => t.ImageURI == imagePath);

                RefreshPhotoCells();

                if (photo != null)
                {
                    _selectPhotoButton.IsEnabled = true;
                    _takePhotoButton.IsEnabled = true;

                    // The local file is deleted only when a matching photo was found, using its
                    // stored ImageURI.
                    FileHandler.DeleteFile(photo.ImageURI);

                    //Delete from server
                    if (photo.ID != 0)
                    {
                        // A nonzero ID means HandleUploading recorded a server ID for the photo,
                        // so the server copy is deleted too. Offline photos keep ID 0 and skip
                        // this.
                        WebServices.DeleteMedia(MediaTypeEnumeration.Photo, photo.ID.ToString());
                    }

                    // Drops the photo from the pending-upload list, if it is there, as well.
                    var photoToRemove = ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.FirstOrDefault(img => img.ImageURI == photo.ImageURI);
                    if (photoToRemove != null)
                    {
                        ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData.Remove(photoToRemove);
                        ReportData.SharedInstance.CurrentStatementData.AllImageData.Remove(photo);                        
                        ReportData.SharedInstance.CAPAPhotoURLs.Remove(photo);
                    }                    
                }
            }
        }

        //Need to "Refresh" photo List after removing one.
        void RefreshPhotoCells()
        {
            // reflect the change on the UI
            Device.BeginInvokeOnMainThread(() =>
            {
                // Rebuilding from CAPAPhotoURLs keeps the cells in list order and in sync after
                // removals or restores.
                _photosSectionStack.Children.Clear();
                foreach (PhotoData photoURL in ReportData.SharedInstance.CAPAPhotoURLs)
                {
                    AddPhotoToView(photoURL);
                }
            });
        }

        /// <summary>
        /// A null photo is ignored, so HandleUploading and RefreshPhotoCells need no null checks of
        /// their own.
        /// </summary>
        void AddPhotoToView(PhotoData photoData)
        {
            if (photoData != null)
            {
                var photoCell = new PhotoCell(photoData, true)
                {
                    Margin = new Thickness(20, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // Wires each cell's remove action back to RemovePhotoURL, which receives the image
                // path.
                photoCell.RemoveClicked = RemovePhotoURL;

                _photosSectionStack.Children.Add(photoCell);
            }
        }
    }
}
