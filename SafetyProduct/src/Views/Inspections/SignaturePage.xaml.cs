/*
 * Hands the signature view's image-stream method to a SignaturePageViewModel whenever one becomes
 * the binding context, so the view model can fetch the drawn signature.
 */
using Prism.Navigation;
using SafetyProduct.ViewModels.Inspections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Inspections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ContentPage
    {
        public SignaturePage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (base.BindingContext is SignaturePageViewModel viewModel)
            {
                // Runs on every binding context change, so each newly bound view model gets the
                // delegate; any other context type is ignored.
                viewModel.GetImageDelegate = signatureView.GetImageStreamAsync;
            }
        }
    }
}
