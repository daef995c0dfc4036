/*
 * A Xamarin.Forms page whose content is declared in compiled XAML; the code-behind only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SafetyProduct.CustomControls;
using SafetyProduct.Localization;
using SafetyProduct.Resources;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Legacy.Data.Audit;

using FFImageLoading.Forms;

namespace SafetyProduct.Legacy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentPage : ContentPage
    {
        public DocumentPage()
        {
            // Builds the XAML-declared controls; named elements are unusable before this call.
            InitializeComponent();
        }
    }
}
