using Prism.Navigation;
using Prism.Unity;

using SafetyProduct.Effects;
using SafetyProduct.Models;
using SafetyProduct.Services;
using SafetyProduct.ViewModels;

using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using SQLite;
using SQLiteNetExtensions.Attributes;

using Geolocator = Plugin.Geolocator.CrossGeolocator;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditPage : ContentPage
    {
    }
}
