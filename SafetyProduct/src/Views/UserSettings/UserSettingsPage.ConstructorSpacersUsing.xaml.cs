/*
 * Builds the settings page by loading its XAML-defined layout when the page is constructed.
 */
using SafetyProduct.CustomControls.Spacers;
using SafetyProduct.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.UserSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserSettingsPage : ContentPage
    {
        public UserSettingsPage()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
