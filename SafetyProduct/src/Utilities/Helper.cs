/*
 * Platform checks based on Device.RuntimePlatform, plus a test of screen height.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.Utilities
{
    public static class Helper
    {
        public static bool IsIOS => Device.RuntimePlatform == Device.iOS;

        public static bool IsAndroid => Device.RuntimePlatform == Device.Android;

        public static bool IsWindows => Device.RuntimePlatform == "UWP";

        /// <summary>
        /// Pixel height divided by density; for example, 2436 / 3 = 812, which passes.
        /// </summary>
        public static bool IsiPhoneX => IsIOS && DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density >= 812;
    }
}
