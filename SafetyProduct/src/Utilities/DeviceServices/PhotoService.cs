/*
 * Photo-taking service that delegates to the injected photo helper and returns only the resulting
 * file's path, or null when the helper returns no photo.
 */
using System.Threading.Tasks;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Contracts.Utilities;

namespace SafetyProduct.Utilities.DeviceServices
{
    public class PhotoService : IPhotoService
    {
        private readonly IPhotoHelperService _photoHelperService;

        public PhotoService(IPhotoHelperService photoHelperService)
        {
            _photoHelperService = photoHelperService;
        }

        public async Task<string> TakePhotoAsync(bool allowCropping) => (await _photoHelperService.TakePhotoAsync(allowCropping))?.Path;
    }
}
