/*
 * Builds the audit content page by loading its compiled XAML layout.
 */
using SafetyProduct.Models;
using SafetyProduct.Resources.Strings;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditPage : ContentPage
    {
        public AuditPage()
        {
            // Creates the XAML-declared elements, so named elements can't be used before this
            // call.
            InitializeComponent();
        }
    }
}
