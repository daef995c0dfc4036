/*
 * Popup page that shows a web view loaded from the given source and hides its loading label once
 * navigation starts.
 */
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public WebViewPopupPage(Xamarin.Forms.WebViewSource webViewSource)
        {
            InitializeComponent();

            // A null source is skipped, so the web view keeps whatever source it had after
            // InitializeComponent.
            if (webViewSource != null)
            {
                this.webView.Source = webViewSource;
            }
        }

        private void WebviewNavigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            this.labelLoading.IsVisible = false;
        }
    }
}
