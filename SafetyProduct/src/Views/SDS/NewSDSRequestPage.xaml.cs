/*
 * Shows the new SDS request page, optionally seeding its view model's filter text with a passed
 * term.
 */
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.SDS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSDSRequestPage : ContentPage
    {
        public NewSDSRequestPage()
        {
            InitializeComponent();
        }

        public NewSDSRequestPage(string term)
        {
            InitializeComponent();
            (BindingContext as NewSDSRequestPageViewModel).FilterResultText = term;
        }
    }
}
