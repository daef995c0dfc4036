/*
 * Page that runs InitializeComponent and then uses the caller's view model as its binding context,
 * without creating one itself.
 */
using SafetyProduct.Legacy.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiAssetNonConformingPage : ContentPage
    {
        public MultiAssetNonConformingPage(MultiAssetNonConformingPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
