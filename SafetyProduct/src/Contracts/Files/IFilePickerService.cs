/*
 * Declares picking a file through Xamarin.Essentials, returning a FileResult asynchronously.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SafetyProduct.Contracts.Files
{
    public interface IFilePickerService
    {
        Task<FileResult> PickFileNoPhotoAsync();
    }
}
