/*
 * Code-behind for a popup page from the Rg.Plugins.Popup library, whose layout comes from XAML
 * compiled at build time.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractorWorkItemPopupPage : PopupPage
    {
        public ContractorWorkItemPopupPage()
        {
            // Builds the XAML-defined controls, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
