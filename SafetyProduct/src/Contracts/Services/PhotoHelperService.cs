/*
 * Shows photos in a popup, lets the user pick or take a camera photo, and uploads audit question
 * images that have no server id yet. Picking and taking both first acquire the camera permission
 * through PermissionsHelper and use medium size, quality 45 compression and no metadata.
 * ChooseOrTakeCameraPhotoAsync asks the user through an action sheet and delegates to one of the
 * two. The upload writes each returned server id back onto its image task, so the questions passed
 * in are changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.Views.PopupPages;
using Xamarin.Forms;

namespace SafetyProduct.Contracts.Services
{
    public class PhotoHelperService : IPhotoHelperService
    {
        public async Task ShowFullPhotoAsync(string imageUrl)
        {
            await PopupNavigation.Instance.PushAsync(new ShowPhotoPopupPage(imageUrl), true);
        }

        public async Task ShowFullPhotoAsync(ImageSource imageSource)
        {
            await PopupNavigation.Instance.PushAsync(new ShowPhotoPopupPage(imageSource), true);
        }

        public async Task UploadImageListPhotosAsync(List<AuditQuestion> questions)
        {
            // The filtered list is new, but it holds the caller's question objects, so the id
            // updates below reach the caller's list.
            List<AuditQuestion> imageTasksQuestions = questions.Where(q => q.ImageTasks != null).ToList();
            if (imageTasksQuestions != null)
            {
                for (int i = 0; i < imageTasksQuestions.Count; i++)
                {
                    for (int j = 0; j < imageTasksQuestions[i].ImageTasks?.Count; j++)
                    {
                        // An image is uploaded only when it has non-empty content and no server id
                        // yet (null, 0 or negative); an image with ImageId 5, for example, is
                        // skipped, so a repeated call does not upload stored images again.
                        if (!string.IsNullOrEmpty(imageTasksQuestions[i].ImageTasks[j]?.Image?.Content) && (imageTasksQuestions[i].ImageTasks[j].ImageId == null || imageTasksQuestions[i].ImageTasks[j].ImageId <= 0))
                        {
                            var photoData = new PhotoData
                            {
                                ImageURI = imageTasksQuestions[i].ImageTasks[j]?.Image?.FileUrl,
                                ImageDescription = imageTasksQuestions[i].ImageTasks[j]?.Image?.Description
                            };
                            // Uploads run one after another, each awaited before the next; the
                            // response is cast to int and stored as the image's server id.
                            var uploadImageResponse = await WebServices.UploadAuditImageAsync(photoData, imageTasksQuestions[i].ImageTasks[j]?.Image.Content);
                            imageTasksQuestions[i].ImageTasks[j].ImageId = (int) uploadImageResponse;
                        }
                    }
                }
            }
        }
        
        public async Task<MediaFile> ChooseOrTakeCameraPhotoAsync()
        {
            if (!await PermissionsHelper.AcquireCameraAsync())
                return null;

            // Cancel returns neither option string, so no picker opens and null is returned.
            var action = await UserDialogs.Instance.ActionSheetAsync(LocalizationStrings.ChooseOrTakePhoto, LocalizationStrings.Cancel, null, null,
                                                                      LocalizationStrings.ChoosePhoto, LocalizationStrings.TakePhoto);

            MediaFile file = null;
            if (action == LocalizationStrings.ChoosePhoto)
            {
                file = await ChoosePhotoAsync();
            }
            else if (action == LocalizationStrings.TakePhoto)
            {
                file = await TakePhotoAsync();
            }
            return file;
        }

        public async Task<MediaFile> TakePhotoAsync(bool allowCropping = false)
        {
            MediaFile mediaFile = null;
            try
            {
                // If permission is refused or the device has no usable camera, nothing is shown
                // and null is returned.
                if (await PermissionsHelper.AcquireCameraAsync() &&
                    CrossMedia.Current.IsTakePhotoSupported &&
                    CrossMedia.Current.IsCameraAvailable)
                {
                    // The invariant sortable "s" format gives a timestamp to the second, so each
                    // photo name differs from one taken a second earlier.
                    string currentDateTime = DateTime.Now.ToString("s", System.Globalization.CultureInfo.InvariantCulture);
                    mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                    {
                        Directory = "Images",
                        Name = $"FendenexPhoto_{ currentDateTime}.jpg",
                        PhotoSize = PhotoSize.Medium,
                        CompressionQuality = 45,
                        SaveToAlbum = false,
                        AllowCropping = allowCropping,
                        SaveMetaData = false,
                    });
                }
            }
            catch (Xamarin.Essentials.FeatureNotSupportedException ex)
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.PermissionDeniedToTakePhoto, LocalizationStrings.Warning, LocalizationStrings.OK);
            }
            catch (Xamarin.Essentials.PermissionException pEx)
            {
                // Permission errors offer a jump to the app's settings page when the user picks
                // the Settings button.
                var answer = await UserDialogs.Instance.ConfirmAsync(LocalizationStrings.PermissionDeniedToTakePhoto, LocalizationStrings.Warning, LocalizationStrings.Settings, LocalizationStrings.OK);
                if (answer)
                {
                    Xamarin.Essentials.AppInfo.ShowSettingsUI();
                }
            }
            catch (Exception ex)
            {
                var answer = await UserDialogs.Instance.ConfirmAsync(LocalizationStrings.PermissionDeniedToTakePhoto, LocalizationStrings.Warning, LocalizationStrings.Settings, LocalizationStrings.OK);
            }

            return mediaFile;
        }

        public async Task<MediaFile> ChoosePhotoAsync()
        {
            MediaFile mediaFile = null;
            // Picking from the gallery uses the same camera permission check as taking a photo;
            // when that check fails, null is returned.
            if (await PermissionsHelper.AcquireCameraAsync())
            {
                mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    CompressionQuality = 45,
                    PhotoSize = PhotoSize.Medium,
                    SaveMetaData = false,
                });
            }

            return mediaFile;
        }
    }
}
