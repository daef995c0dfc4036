using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages {
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Legacy/Pages/AuditPage.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AuditPage : global::Xamarin.Forms.ContentPage {
    }
}
