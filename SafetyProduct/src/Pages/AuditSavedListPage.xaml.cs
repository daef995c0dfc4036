/*
 * Code-behind for the saved-audits list page. It builds its view model with the page's own
 * navigation and makes it the binding context, and it reloads the saved forms each time the page
 * appears.
 */
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditSavedListPage : ContentPage
    {
        readonly AuditSavedListPageViewModel _vm;

        public AuditSavedListPage()
        {
            InitializeComponent();
            BindingContext = _vm = new AuditSavedListPageViewModel(Navigation);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Passing false reads the shared repository rather than the audit service.
            await _vm.GetSavedAuditForms(false);
        }
    }
}
