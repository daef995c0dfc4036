/*
 * Carries a device type and a mobile version string, both settable.
 */
using SafetyProduct.Enums;

namespace SafetyProduct.Legacy.Data.WebServices.ResponseObjects
{
    public class LoginApiModel
    {
        public DeviceTypes DeviceType { get; set; }

        public string MobileVersion { get; set; }
    }
}
