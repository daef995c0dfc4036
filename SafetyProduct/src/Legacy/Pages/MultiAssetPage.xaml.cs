/*
 * Shows a page laid out in XAML, with its bindings reading from the view model passed to the
 * constructor.
 */
using SafetyProduct.Legacy.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiAssetPage : ContentPage
    {

        public MultiAssetPage(MultiAssetPageViewModel multiAssetPageViewModel)
        {
            // Builds the controls declared in XAML; their bindings resolve once the context is
            // assigned below.
            InitializeComponent();
            BindingContext = multiAssetPageViewModel;
        }
    }
}
