/*
 * Wraps Xamarin.Essentials permission checks for the camera, photo and location features.
 * RequestPermissionIfNeeded checks a permission, requests it only if it is not yet granted, and
 * turns any exception into false. AcquireCameraAsync first confirms that the media plugin can both
 * pick and take photos. It then requests storage and camera access and re-checks the result with
 * platform-specific rules. If anything is still denied, it offers to open the app's settings page
 * and returns false. IsLocationsPermissionsGrantedAsync does the same check-then-request for
 * location while the app is in use.
 */
using System;
using System.Threading.Tasks;
using SafetyProduct.Contracts.CustomPermissions;
using SafetyProduct.Resources;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Media;

using Permissions = Xamarin.Essentials.Permissions;

namespace SafetyProduct.Helpers
{
    public static class PermissionsHelper
    {
        public static async Task<bool> RequestPermissionIfNeeded<T>()
            where T : Permissions.BasePermission, new()
        {
            try
            {
                var permissionStatus = await Permissions.CheckStatusAsync<T>();

                if (permissionStatus == PermissionStatus.Granted)
                    return true;

                var permitionRequest = await Permissions.RequestAsync<T>();

                return (permitionRequest == PermissionStatus.Granted);
            }
            catch
            {
                // Any exception from the check or the request is reported as not granted instead
                // of reaching the caller.
                return false;
            }
        }

        public static async Task<bool> AcquireCameraAsync()
        {
            // The plugin must be initialized before its IsPickPhotoSupported and
            // IsTakePhotoSupported flags are read.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsPickPhotoSupported || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.NoCameraMessage,
                    LocalizationStrings.NoCameraTitle,
                    LocalizationStrings.OK);
                return false;
            }

            var permissions = DependencyService.Get<IReadMediaImagesPermission>();

            // The results of these three requests are discarded; the decision below re-reads the
            // statuses.
            await RequestPermissionIfNeeded<Permissions.StorageWrite>();
            await RequestPermissionIfNeeded<Permissions.StorageRead>();
            await RequestPermissionIfNeeded<Permissions.Camera>();

            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
            var storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

            if (cameraStatus != PermissionStatus.Granted ||
                storageStatus != PermissionStatus.Granted)
            {
                // This second round runs only when camera or storage write is still not granted
                // after the first requests.
                cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();

                // On Android with an OS major version of 13 or higher, storage write counts as
                // granted whatever it reports. Elsewhere it is only checked again, not requested.
                if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
                    storageStatus = PermissionStatus.Granted;
                else
                    storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            }

            bool storageGranted = true;
            bool photosGranted = true;

            // Android below 13 also needs storage read, and iOS also needs photo library access.
            // On other platforms and on newer Android both flags stay true.
            if (Device.RuntimePlatform == Device.Android && DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major < 13)
                storageGranted = await RequestPermissionIfNeeded<Permissions.StorageRead>();
            else if(Device.RuntimePlatform == Device.iOS)
                photosGranted = await RequestPermissionIfNeeded<Permissions.Photos>();

            if (cameraStatus != PermissionStatus.Granted ||
                    storageStatus != PermissionStatus.Granted ||
                    !storageGranted ||
                    !photosGranted)
            {
                // ConfirmAsync returns true for the first button, Settings, which opens the app's
                // settings page. Either way the method returns false, so the caller has to try
                // again after the user changes the settings.
                var answer = await UserDialogs.Instance.ConfirmAsync(LocalizationStrings.PermissionDeniedToTakePhoto,
                    LocalizationStrings.Warning,
                    LocalizationStrings.Settings, LocalizationStrings.OK);

                if (answer)
                {
                    AppInfo.ShowSettingsUI();
                }

                return false;
            }

            return true;
        }

        public static async Task<bool> IsLocationsPermissionsGrantedAsync()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status == PermissionStatus.Granted)
                return true;

            status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

            return status == PermissionStatus.Granted;
        }
    }
}
