/*
 * Xamarin.Forms page whose XAML is compiled at build time; the code-behind only loads that markup.
 */
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.ViewModels.CertificationManagement;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.CertificationManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertificationsEmployeesListPage : ContentPage
    {
        public CertificationsEmployeesListPage()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
