/*
 * Hosts an audit flyout page whose menu drives navigation: choosing the Home item asks the user to
 * confirm leaving unsaved changes and, if confirmed, pops this modal page. Each selection also
 * closes the flyout and clears the list selection. When the page disappears, the shared
 * current-user state drops its saved audit and current form references on the main thread.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Ioc;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.Views.UserSettings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditMasterDetailPage
    {
        private readonly ICurrentUserState _currentUserState;

        public AuditMasterDetailPage()
        {
            InitializeComponent();

            // Unsubscribing first keeps the handler attached only once.
            flyoutPage.ListView.ItemSelected -= OnItemSelected;
            flyoutPage.ListView.ItemSelected += OnItemSelected;
           
            if (_currentUserState == null)
            {
                // The user state comes from the Prism container held by the running App.
                _currentUserState = (Application.Current as App).Container.Resolve<ICurrentUserState>();
            }

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets, the flyout stays beside the detail in landscape.
                FlyoutLayoutBehavior = FlyoutLayoutBehavior.SplitOnLandscape;
            }
        }

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                if (item.Title == LocalizationStrings.Home)
                {
                    await HomeButtonTappedAsync();
                }

                IsPresented = false;
                // Clearing the selection lets a later tap on the same item raise ItemSelected
                // again.
                flyoutPage.ListView.SelectedItem = null;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The reset is queued to the main thread, so it runs after this override returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                _currentUserState.ClearSavedAudit();
                _currentUserState.CurrentAuditForm = null;
                _currentUserState.CurrentAuditFormViewModel = null;
            });
        }

        ~AuditMasterDetailPage()
        {
            if (flyoutPage.ListView != null)
            {
                flyoutPage.ListView.ItemSelected -= OnItemSelected;
            }
        }

        private async Task HomeButtonTappedAsync()
        {
            var isConfirmed = await UserDialogs.Instance.ConfirmAsync(
                LocalizationStrings.NotSavedChangedFormDialog,
                LocalizationStrings.Warning,
                LocalizationStrings.GoHome,
                LocalizationStrings.Cancel);
            if (isConfirmed)
            {
                // Cancelling the dialog leaves the page open.
                await Navigation.PopModalAsync();
            }
        }
    }

}
