using System;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SafetyProduct.Contracts.Utilities;
using SafetyProduct.Helpers;

namespace SafetyProduct.Utilities.DeviceServices
{
    public class PhotoService : IPhotoService
    {
        public async Task<string> TakePhotoAsync(bool allowCropping)
        {
            if (!await PermissionsHelper.AcquireCameraAsync() || !CrossMedia.Current.IsTakePhotoSupported || !CrossMedia.Current.IsCameraAvailable)
                return null;

            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "Images",
                Name = $"ProfilePhoto_{DateTime.Now:yyyyMMddHHmmss}.jpg",
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 45,
                AllowCropping = allowCropping,
                SaveToAlbum = false,
                SaveMetaData = false
            });
            return photo?.Path;
        }
    }
}
