/*
 * Page for the audit form list that creates its view model and loads the forms the first time it
 * appears. On that first appearance it also has the view model show the saved audit form when that
 * form is marked unsaved.
 */
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditListPage : ContentPage
    {
        readonly AuditListPageViewModel _vm;
        bool _loaded;

        public AuditListPage()
        {
            InitializeComponent();
            BindingContext = _vm = new AuditListPageViewModel(Navigation);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The flag makes later appearances skip both the reload and the unsaved-form prompt.
            if (_loaded) return;
            _loaded = true;
            _vm.GetAuditForms();
            var saved = ReportData.SharedInstance.SavedAuditForm;
            if (saved?.IsThisFormIsUnsaved == true)
                await _vm.ShowIncopletedAuditForm(saved);
        }
    }
}
