/*
 * Defines Xamarin.Essentials platform permissions that shared code requests through its own
 * permission interfaces. Each class only overrides RequiredPermissions with a single runtime
 * Android permission, and the base class does the checking and requesting.
 */
using Android;
using Android.Widget;
using Plugin.CurrentActivity;
using SafetyProduct.Contracts.CustomPermissions;
using Xamarin.Essentials;

namespace SafetyProduct.Droid.Dependency
{
    /// <summary>
    /// The permission is given as a literal string rather than a Manifest constant.
    /// </summary>
    public class ReadMediaImagesPermission : Permissions.BasePlatformPermission, IReadMediaImagesPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
            new[]
            {
                ("android.permission.READ_MEDIA_IMAGES", true)
            };
    }

    /// <summary>
    /// Despite the class name, the permission requested here is write-external-storage.
    /// </summary>
    public class MediaLocationPermission : Permissions.BasePlatformPermission, IMediaLocationPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
            new[]
            {
                (global::Android.Manifest.Permission.WriteExternalStorage, true)
            };
    }

    public class RecordAudioPermission : Permissions.BasePlatformPermission, IRecordAudioPermission
    {
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
            new (string, bool)[]
            {
                (global::Android.Manifest.Permission.RecordAudio, true)
            };
    }
}
