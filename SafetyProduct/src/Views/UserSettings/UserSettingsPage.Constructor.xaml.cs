/*
 * Constructs the settings page, building its visual tree from the page's XAML, which the
 * XamlCompilation attribute compiles at build time.
 */
using System.Reactive.Linq;
using Acr.UserDialogs;
using SafetyProduct.AccessControl;
using SafetyProduct.Interfaces;
using SafetyProduct.Models.WorkLogModels;
using SafetyProduct.Resources;
using SafetyProduct.Views.QueryData;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.UserSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserSettingsPage : ContentPage
    {
        public UserSettingsPage()
        {
            // Creates the XAML-declared elements, so any code touching named elements must run
            // after this call.
            InitializeComponent();
        }
    }
}
