using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseCountryPopupPage : PopupPage
    {
        /// <summary>
        /// The view model of the page
        /// </summary>
        private ChooseCountryPopupPageViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChooseCountryPopupPage" /> class.
        /// </summary>
        public ChooseCountryPopupPage(TaskCompletionSource<CountryModel> selectCountryTask)
        {
            // Runs before BindingContext is read, so any binding context declared in the XAML is
            // already set.
            InitializeComponent();

            _viewModel = BindingContext as ChooseCountryPopupPageViewModel;
            // With any other binding context, the task is not handed to the view model.
            if (_viewModel != null)
            {
                _viewModel.SelectCountryTask = selectCountryTask;
            }
        }
    }
}
