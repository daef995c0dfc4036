/*
 * Popup page that loads its compiled XAML first, then builds its own view model from the document
 * it is given and binds to it.
 */
using Rg.Plugins.Popup.Pages;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentDetailsPopupPage : PopupPage
    {
        public DocumentDetailsPopupPage(DocumentModel document)
        {
            InitializeComponent();
            BindingContext = new DocumentDetailsPopupPageViewModel(document);
        }
    }
}
