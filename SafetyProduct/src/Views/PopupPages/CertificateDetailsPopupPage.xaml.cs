using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
#if FOREIGN_PROGRAM
using SafetyProduct.Models.InspData;
#endif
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
