/*
 * Builds the certifications dashboard page, loading its XAML layout, which is compiled at build
 * time, when the page is constructed.
 */
using SafetyProduct.ViewModels.CertificationManagement;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.CertificationManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertificationsDashboardPage : ContentPage
    {
        public CertificationsDashboardPage()
        {
            // Named XAML elements stay unset until this call completes.
            InitializeComponent();
        }
    }
}
