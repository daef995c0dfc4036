/*
 * Exposes the device screen size as a Xamarin.Forms Size for layout code.
 */
using Xamarin.Forms;

namespace SafetyProduct.Contracts.Dependencies
{
    public interface IDeviceInfoLegacy
    {
        Size ScreenSize { get; }
    }
}
