/*
 * Extension on the media plugin's MediaFile that keeps picked images under the app data directory.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace SafetyProduct.Utilities
{
    public static class FileExtensions
    {
        // Copies the picked image into the app's own Images folder and returns the new path.
        public static async Task<string> GetIosImageForStorageUri(this MediaFile file)
        {
            var directory = Path.Combine(FileSystem.AppDataDirectory, "Images");
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(directory);
            var name = Path.GetFileName(file.Path);
            // A path with no file name falls back to a random 32-hex-digit name with a .jpg
            // extension.
            var path = Path.Combine(directory, string.IsNullOrEmpty(name) ? $"{Guid.NewGuid():N}.jpg" : name);
            // File.Create overwrites, so two picks with the same file name share one copy, and the
            // later pick replaces the earlier one.
            using (var source = File.OpenRead(file.Path))
            using (var target = File.Create(path))
            {
                await source.CopyToAsync(target);
            }
            return path;
        }
    }
}
