/*
 * Shows a popup with the combined phone number and passes the number's parts to the page's view
 * model.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyProduct.ViewModels.PopupViewModels;

namespace SafetyProduct.Views.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyPhonePopupPage : PopupPage
    {
        public VerifyPhonePopupPage(string countryCode, string phoneNumber, string isoCountryCode)
        {
            InitializeComponent();
            phoneNumberLabel.Text = countryCode + phoneNumber;
            // This runs after InitializeComponent so that any binding context set by the XAML is
            // already in place; if it is null or another type, only the label receives the values.
            if (BindingContext is VerifyPhonePopupPageViewModel vm)
            {
                vm.PhoneNumber = phoneNumber;
                vm.CountryCodeNumber = countryCode;
                vm.ISOCountryCode = isoCountryCode;
            }
        }
    }
}
