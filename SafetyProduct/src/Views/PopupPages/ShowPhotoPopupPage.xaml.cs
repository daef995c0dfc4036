/*
 * Popup page that displays one photo, placing the given image source in mainImage only when that
 * source is not empty.
 */
using Prism;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowPhotoPopupPage : PopupPage
    {
        #region constructors
        public ShowPhotoPopupPage(ImageSource photoSource)
        {
            InitializeComponent();

            // An empty source leaves mainImage's source unchanged; a null photoSource throws here.
            if (!photoSource.IsEmpty)
            {
                mainImage.Source = photoSource;
            }

        }
        #endregion

    }
}
