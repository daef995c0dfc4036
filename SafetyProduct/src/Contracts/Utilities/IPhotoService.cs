/*
 * Declares taking a photo, optionally cropped, and returning a string result.
 */
using System.Threading.Tasks;

namespace SafetyProduct.Contracts.Utilities
{
    public interface IPhotoService
    {
        Task<string> TakePhotoAsync(bool allowCropping);
    }
}
