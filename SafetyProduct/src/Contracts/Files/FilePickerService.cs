/*
 * Opens the platform file picker limited to a per-platform list of allowed types and returns the
 * chosen file, or null when the user cancels.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SafetyProduct.Contracts.Files
{
    public class FilePickerService : IFilePickerService
    {
        public async Task<FileResult> PickFileNoPhotoAsync()
        {
            PickOptions options = new PickOptions();
            // Android entries are MIME types and iOS entries are uniform type identifiers; each
            // platform reads only its own list from this dictionary.
            options.FileTypes = new FilePickerFileType(
                        new Dictionary<DevicePlatform, IEnumerable<string>>
                            {
                   //Allow to pick only documents and exclude photos/videos
                   { DevicePlatform.Android, new[] { "application/pdf", "text/plain", "application/zip", "application/msword", "application/x-7z-compressed", "application/x-zip-compressed", "text/html", "text/richtext", "message/*" } },
                   { DevicePlatform.iOS, new[] { "public.image", "com.adobe.pdf", "public.text", "com.microsoft.word.doc", "public.plain-text", "public.message", "public.jpeg", "public.jpeg-2000", "com.pkware.zip-archive", "org.gnu.gnu-zip-archive", "org.gnu.gnu-zip-tar-archive" } },
                            }
            );

            var file = await FilePicker.PickAsync(options);
            return file;
        }
    }
}
