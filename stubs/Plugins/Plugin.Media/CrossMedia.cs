// Stand-in for Plugin.Media: the camera and gallery hand out the next file of $SAFETYPRODUCT_PICKER_DIR (null when none: cancelled), copied into the app's folders.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
        public bool SaveToAlbum { get; set; }
        public bool AllowCropping { get; set; }
        public bool SaveMetaData { get; set; } = true;
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
        public bool SaveMetaData { get; set; } = true;
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        /// <summary>
        /// Dispose does nothing here, so GetStream keeps working afterwards, while the plugin's
        /// MediaFile throws ObjectDisposedException once disposed.
        /// </summary>
        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new Media();

        sealed class Media : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);
            /// <summary>
            /// The camera and both features are always reported as present, whatever the device.
            /// </summary>
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;
            public bool IsPickPhotoSupported => true;

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var source = DeviceFolder.NextPickerFile();
                if (source == null) return Task.FromResult<MediaFile>(null);
                var name = string.IsNullOrEmpty(options?.Name) ? $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}{Path.GetExtension(source)}" : options.Name;
                // The file is copied byte for byte: PhotoSize, CompressionQuality, SaveToAlbum,
                // AllowCropping and SaveMetaData have no effect, where the plugin resizes,
                // compresses or crops as asked.
                var path = CopyInto(Path.Combine(FileSystem.AppDataDirectory, "Pictures", options?.Directory ?? ""), name, source);
                return Task.FromResult(new MediaFile(path));
            }

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
            {
                var source = DeviceFolder.NextPickerFile();
                return Task.FromResult(source == null ? null : new MediaFile(CopyInto(Path.Combine(FileSystem.CacheDirectory, "Pictures"), Path.GetFileName(source), source)));
            }

            static string CopyInto(string dir, string name, string source)
            {
                Directory.CreateDirectory(dir);
                var target = Path.Combine(dir, name);
                for (int i = 1; File.Exists(target); i++) target = Path.Combine(dir, $"{Path.GetFileNameWithoutExtension(name)}_{i}{Path.GetExtension(name)}");
                File.Copy(source, target);
                return target;
            }
        }
    }
}
