/*
 * Content page built only from its compiled XAML, with no extra logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.UserSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageSettingsPage : ContentPage
    {
        public LanguageSettingsPage()
        {
            InitializeComponent();
        }
    }
}
