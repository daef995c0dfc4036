/*
 * Supplies device facts to shared code: the screen size in density-independent units, and a
 * directory for database files on the app's external files storage, created on access when
 * missing.
 */
using System.IO;
using Android.App;
using Android.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using XF = Xamarin.Forms;
using SafetyProduct.Contracts.Dependencies;
using Android.OS;
using Android.Util;
using Android.Content;
using SafetyProduct.Data.Remote.Services.SavePdfFileService;
using SafetyProduct.Resources;
using Android.Widget;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Android.Media;
using Android.Runtime;
using SafetyProduct.Contracts.Aoth0;
using Auth0.OidcClient;

using System.Net.Http;
using System.Net.Security;
using IdentityModel.OidcClient.Browser;
using SafetyProduct.Legacy.Data.Audit;
using Plugin.CurrentActivity;
using SafetyProduct.Contracts.CustomPermissions;

namespace SafetyProduct.Droid.Dependency
{
    public class DeviceInfoLegacy : IDeviceInfoLegacy
    {
        /// <summary>
        /// Divides pixel size by density. For example, 1080x1920 pixels at density 3 gives 360x640.
        /// </summary>
        public XF.Size ScreenSize => new XF.Size(
            DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density,
            DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density);

        public string DatabaseDirectory
        {
            get
            {
                // Passing null asks for the app's own external files root. The trailing slash lets
                // callers append a file name directly.
                var directory = Android.App.Application.Context.GetExternalFilesDir(null).Path + "/";
                // Checked on every read of the property, so the returned path exists whenever the
                // call succeeds.
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                return directory;
            }
        }

    }
}
