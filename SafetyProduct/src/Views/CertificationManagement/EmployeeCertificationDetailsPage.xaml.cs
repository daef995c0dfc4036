/*
 * Sets up the page from its XAML, then gives the certifications list an item template built in
 * code.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.CertificationManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeCertificationDetailsPage : ContentPage
    {
        public EmployeeCertificationDetailsPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which assigns CertificationsListView.
            CertificationsListView.ItemTemplate = new DataTemplate(LoadCertificationItemTemplate);
        }
    }
}
