/*
 * Builds a Xamarin.Forms page from its compiled XAML and binds it to the view model passed in by
 * the caller.
 */
using SafetyProduct.ViewModels.Inspections.Score;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Inspections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionRequiredPage : ContentPage
    {
        public ActionRequiredPage (ActionRequiredPageViewModel viewModel)
        {
            InitializeComponent ();

            // Child elements created from the XAML inherit this context, so their bindings resolve
            // against the passed-in view model.
            BindingContext = viewModel;
        }
    }
}
