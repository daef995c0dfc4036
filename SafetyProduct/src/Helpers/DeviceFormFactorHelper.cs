/*
 * True when Xamarin.Forms reports the device idiom as phone, checked on each read.
 */
using Xamarin.Forms;

namespace SafetyProduct.Helpers
{
    public static class DeviceFormFactorHelper
    {
        public static bool IsPhone => Device.Idiom == TargetIdiom.Phone;
    }
}
