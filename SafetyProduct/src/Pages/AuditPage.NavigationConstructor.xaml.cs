/*
 * Gives the XAML-compiled audit page a constructor that takes Prism navigation parameters and a
 * page view model, and builds the page's visual tree from its markup.
 */
using Prism.Navigation;
using SafetyProduct.EventAndDelegate.Events;
using SafetyProduct.Helpers.Base;
using SafetyProduct.Helpers.Hardware;
using SafetyProduct.Helpers.PermissionHandler;
using SafetyProduct.ViewModels;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using SafetyProduct.CustomControls;


namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditPage : ContentPage
    {
        public AuditPage(INavigationParameters p, PageBaseViewModel vm)
        {
            // Named XAML elements are only created by this call.
            InitializeComponent();
        }
    }
}
