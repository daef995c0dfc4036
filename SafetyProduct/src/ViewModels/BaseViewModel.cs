/*
 * Base view model that gives screens a navigation reference, dialog helpers and access to platform
 * services. The navigation is set by the constructor and can be replaced later through
 * SetNavigation. Alerts, confirmations and the image description prompt all go through the
 * Acr.UserDialogs singleton, with button texts taken from localized resources. File and device
 * services are looked up through DependencyService, and the photo helper is resolved from the
 * app's Prism container.
 */
using Acr.UserDialogs;

using Prism.Ioc;
using Prism.Mvvm;

using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;

using SafetyProduct.Contracts.Services;
using SafetyProduct.Contracts.Dependencies;

namespace SafetyProduct.ViewModels {
    public class BaseViewModel : BindableBase {
        private readonly IPhotoHelperService _photoHelperService;

        public IUserDialogs GetUserDialogService() {
            return UserDialogs.Instance;
        }

        /// <summary>
        /// Looked up again on each read instead of being kept in a field.
        /// </summary>
        protected IFileHandler FileHandler {
            get {
                return DependencyService.Get<IFileHandler>();
            }
        }

        protected IDeviceInfoLegacy DeviceInfoLegacy { get { return DependencyService.Get<IDeviceInfoLegacy>(); } }

        private INavigation _navigation;
        protected INavigation Navigation {
            get {
                return _navigation;
            }
        }

        /// <summary>
        /// Replaces the navigation given to the constructor; Navigation returns the last value set.
        /// </summary>
        public void SetNavigation(INavigation navigation) {
            _navigation = navigation;
        }

        public BaseViewModel(INavigation navigation)
        {
            _navigation = navigation;
            if (_photoHelperService == null)
            {
                // Needs Application.Current to be the App type with its container ready when any
                // view model is built.
                _photoHelperService = (Xamarin.Forms.Application.Current as App).Container.Resolve<IPhotoHelperService>();
            }
        }

        protected async Task ShowErrorAlertAsync(string message, string titleText) {
            // ConfigureAwait(true) makes the caller resume on the captured context, normally the
            // UI thread.
            await GetUserDialogService().AlertAsync(message, titleText, Resources.LocalizationStrings.OK).ConfigureAwait(true);
            return;
        }

        protected async Task<bool> ShowConfirmAsync (string message, string okButton = null, string cancelButton = null, string titleText = "")
        {
            // A null okButton or cancelButton falls back to the localized Yes or No.
            bool result = await GetUserDialogService().ConfirmAsync(message, titleText, okButton ?? Resources.LocalizationStrings.Yes, cancelButton ?? Resources.LocalizationStrings.No).ConfigureAwait(true);
            return result;
        }

        protected async Task<string> GetImageDescriptionAsync()
        {
            await Task.Delay(500);
            var tempText = await GetUserDialogService().PromptAsync(new PromptConfig() { Title = Resources.LocalizationStrings.AddImageDescriptionTitle, Placeholder = Resources.LocalizationStrings.AddImageDescriptionPlaceholder, IsCancellable = true, CancelText = Resources.LocalizationStrings.Cancel, OkText = Resources.LocalizationStrings.OK });

            return tempText.Text;
        }
    }
}
