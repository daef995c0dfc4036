/*
 * A popup page, shown through the Rg.Plugins.Popup library, whose layout comes from XAML that is
 * compiled ahead of time and loaded in the constructor.
 */
using Rg.Plugins.Popup.Pages;


using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageViewPopupPage : PopupPage
    {
        private double currentScale;
        private double startScale;
        private double xOffset;
        private double yOffset;

        public ImageViewPopupPage()
        {
            // Builds the controls declared in the matching XAML file, so named elements are null
            // until this call.
            InitializeComponent();
        }
    }
}
