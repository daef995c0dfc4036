/*
 * Page that loads its compiled XAML and then binds to a view model supplied by the caller rather
 * than created here.
 */
using SafetyProduct.Legacy.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiAssetDamagedPage : ContentPage
    {
        public MultiAssetDamagedPage(MultiAssetDamagedPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }
    }
}
