/*
 * Declares photo tasks: showing a full photo by URL, uploading photos for a list of audit
 * questions, and taking or choosing a picture to get a media file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Contracts.Services
{
    public interface IPhotoHelperService
    {
        Task ShowFullPhotoAsync(string imageUrl);
        Task UploadImageListPhotosAsync(List<AuditQuestion> questions);
        Task<MediaFile> ChooseOrTakeCameraPhotoAsync();
        Task<MediaFile> TakePhotoAsync(bool allowCropping = false);
        Task<MediaFile> ChoosePhotoAsync();
    }
}
