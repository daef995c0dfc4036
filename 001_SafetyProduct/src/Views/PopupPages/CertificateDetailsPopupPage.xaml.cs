using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Models.InspData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertificateDetailsPopupPage : PopupPage
    { 
        public CertificateDetailsPopupPage()
        {
            InitializeComponent();
        }
    }
}
