/*
 * Logs the user out after confirmation: it warns about reports still in the offline queue, signs
 * out through the OAuth service, clears cached web data and stored user data, then navigates to
 * the login page. The OAuth service is resolved from the app's container at construction, while
 * dialogs use the shared UserDialogs instance.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Ioc;
using Prism.Navigation;
using SafetyProduct.Contracts.Aoth0;
using SafetyProduct.Data.Offline_Queue;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using Xamarin.Forms;

namespace SafetyProduct.Contracts.Logout
{
    public class LogoutService : ILogoutService
    {
        private readonly IUserDialogs _userDialogInstance;
        private readonly IOAuthService _ioAuthService;
        private readonly INavigationService _navigationService;

        public LogoutService(INavigationService navigationService)
        {
            _userDialogInstance = UserDialogs.Instance;

            // Resolve IOAuthService
            if (_ioAuthService == null)
                _ioAuthService = (Application.Current as App).Container.Resolve<IOAuthService>();

            _navigationService = navigationService;
        }

        public async Task LogoutUserAndCleanAllDataAsync()
        {
            string uploadFailedMessage = String.Empty;

            // With 3 queued reports the prompt gets " 3 report(s) are yet to be uploaded"
            // appended; with none it stays the plain question.
            if (OfflineQueue.SharedInstance.ReportsCount > 0)
            {
                uploadFailedMessage = $" {OfflineQueue.SharedInstance.ReportsCount} report(s) are yet to be uploaded";
            }
            
            if (!await _userDialogInstance.ConfirmAsync(LocalizationStrings.LogoutQuestion + uploadFailedMessage, LocalizationStrings.Warning, LocalizationStrings.OK, LocalizationStrings.Cancel))
                return;

            using (_userDialogInstance.Loading(LocalizationStrings.Loading))
            {
                // logout on Auth0
                if (await _ioAuthService.LogoutAsync() == IdentityModel.OidcClient.Browser.BrowserResultType.Success)
                {
                    // Reached only when the OAuth logout returned Success; on any other result,
                    // clearing local data and navigating to login are both skipped.
                    using (_userDialogInstance.Loading(LocalizationStrings.LogoutLoading))
                    {
                        SafetyProduct.Data.WebServices.WebServices.ClearCacheAsync();
                        ((App)Application.Current).EraseUserData();
                        await Task.Delay(10);
                        await _navigationService.NavigateAsync<LogInPageViewModel>(null, true, true);
                    }
                }
            }
        }
    }
}
