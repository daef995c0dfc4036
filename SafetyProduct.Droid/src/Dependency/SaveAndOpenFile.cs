/*
 * Saves a byte array as a file in the personal documents folder, then copies it into the shared
 * Download folder on external storage, asking for storage permission first if it is not yet
 * granted. SaveFilesAsync writes the bytes and returns the private path straight away. SaveFile is
 * async void, so the caller cannot await or catch it, and the Download copy may finish after the
 * path has been returned.
 */
using Android.OS;
using Android.Widget;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SafetyProduct.Data.Remote.Services.SavePdfFileService;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyProduct.Droid.Dependency
{
    public class SaveAndOpenFile : ISaveAndOpenFile
    {
        public async Task<string> SaveFilesAsync(string filename, byte[] bytes)
        {
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            string filePath = Path.Combine(documentsPath, filename);

            File.WriteAllBytes(filePath, bytes);

            SaveFile(filePath, filename);

            return filePath;
        }

        public async void SaveFile(string filePath, string filename)
        {
            // Re-reads the bytes from disk, so SaveFile works for any existing file path, not only
            // ones just written.
            byte[] bytes = File.ReadAllBytes(filePath);

            string extension = string.Empty;

            string extensionFiles = Path.GetExtension(filePath);

            switch (extensionFiles.ToLowerInvariant())
            {
                case ".doc":
                case ".docx":
                    extension = "application/msword";
                    break;
                case ".pdf":
                    extension = "application/pdf";
                    break;
                case ".xls":
                case ".xlsx":
                    extension = "application/vnd.ms-excel";
                    break;
                case ".jpg":
                case ".jpeg":
                case ".png":
                    extension = "image/jpeg";
                    break;
                default:
                    extension = "*/*";
                    break;
            }

            #region External Storage
            // Keeps the same file name in Download, so an earlier download with that name is
            // overwritten.
            string externalPath = Android.OS.Environment.ExternalStorageDirectory.Path + "/Download/" + filename;

            string file = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Download");

            if (!Directory.Exists(file))
            {
                Directory.CreateDirectory(file);
            }

            // If don't have access to storage, prompt it.
            var permission = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            // A missing permission triggers a prompt. If the user denies it, nothing is written to
            // Download and only the private copy remains.
            if (permission != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                if (results[Permission.Storage] == PermissionStatus.Granted)
                {
                    File.WriteAllBytes(externalPath, bytes);
                }
                else
                {
                }
            }
            else
            {
                File.WriteAllBytes(externalPath, bytes);
            }

            #endregion
        }
    }
}
