/*
 * Converts photo task rows between back-end image-task models and photo view models. Incoming,
 * each row's image comes from the file URL, falling back to decoding the stored base64 content.
 * Outgoing, an image file is built only when the row has content or a URL, and the skip flag and
 * skip reason are carried with it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Resources;
using System.IO;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Adapters
{
    public static class PhotoListAdapter
    {
        public static List<OneProductPhotoViewModel> BackModelToPhototListVM(INavigation navigation, List<AuditFormInstanceImageTasksModel> photoListModels, IPhotoHelperService photoHelperService)
        {
            List<OneProductPhotoViewModel> result = new List<OneProductPhotoViewModel>();
            foreach (var item in photoListModels)
            {
                OneProductPhotoViewModel en = new OneProductPhotoViewModel(navigation, photoHelperService)
                    {
                        ImageTitle = item.AssignedTask,
                        PhotoImageSource = item.Image?.FileUrl,
                        SkipReasonText = item.SkipReason ?? string.Empty,
                        IsSkipped = item.Skipped,
                        MainAssignmentId = item.Id,
                        ImageId = item.Image?.Id,
                        FileUrl = item.Image?.FileUrl,
                        Base64Image = item.Image?.Content
                };

                // Decoding happens only if no image source is set, or if the URL-based one is
                // empty while content exists. For example, an Image with Content but no FileUrl
                // ends up decoded from Content.
                if ((en.PhotoImageSource == null) || (en.PhotoImageSource != null && en.PhotoImageSource.IsEmpty && !string.IsNullOrEmpty(item?.Image?.Content)))
                {
                    try
                    {
                        // The lambda runs when the image is loaded, so the base64 text is decoded
                        // then, not during this loop.
                        en.PhotoImageSource = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(item?.Image.Content)));
                    }
                    catch
                    {

                    }
                }


                result.Add(en);
            }

            return result;
        }

        public static List<AuditFormInstanceImageTasksModel> PhototListVMToBackEndModel(ObservableCollection<OneProductPhotoViewModel> listViewModels)
        {
            var result = new List<AuditFormInstanceImageTasksModel>();

            if (listViewModels != null)
            {
                foreach (var viewModel in listViewModels)
                {
                    FileApiModel fileModel = null;
                    // With no content and no URL, Image stays null. The file's Id is not set here;
                    // ImageId is passed separately on the task model.
                    if (!string.IsNullOrEmpty(viewModel.Base64Image) || !string.IsNullOrEmpty(viewModel.FileUrl))
                    {
                        fileModel = new FileApiModel()
                        {
                            Content = viewModel.Base64Image,
                            Type = "png",
                            FileUrl = viewModel.FileUrl,
                        };
                    }

                    var model = new AuditFormInstanceImageTasksModel()
                    {
                        AssignedTask = viewModel.ImageTitle,
                        Image = fileModel,
                        Skipped = viewModel.IsSkipped,
                        SkipReason = viewModel.SkipReasonText,
                        Id = viewModel.MainAssignmentId,
                        ImageId = viewModel.ImageId
                    };

                    result.Add(model);
                }
            }

            return result;
        }
    }
}
