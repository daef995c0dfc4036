/*
 * Backs the user settings menu. It shows the user's email, name, company, business unit and the
 * app version, all read once when the view model is constructed. Its commands navigate to the
 * settings, language and password pages, open the operating system's settings screen for the app,
 * or log out. Each command is created on first access and then cached.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Logout;
using SafetyProduct.ViewModels.LogIn;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.UserSettings
{
    public class UserSettingsMenuPageViewModel : NewBaseViewModel
    {
        private readonly ISettingsManager _settingsManager;
        private readonly ILogoutService _logoutService;
        
        /// <summary>
        /// These values are set only in the constructor, so later changes in the settings manager
        /// do not show until a new instance is created.
        /// </summary>
        public string UsersEmail { get; private set; }
        public string UserName { get; private set; }
        public string AppVersion { get; private set; }
        public string CompanyName { get; private set; }
        public string BussinesUnitName { get; private set; }
        public bool IsUserCanChangePassword { get; private set; }

        private ICommand _goToSettingsCommand;
        public ICommand GoToSettingsCommand => _goToSettingsCommand ?? (_goToSettingsCommand = new Command(async () => await GoToSettingsCommandAsync()));

        private ICommand _goToApplicationSettingsCommand;
        public ICommand GoToApplicationSettingsCommand => _goToApplicationSettingsCommand ?? (_goToApplicationSettingsCommand = new Command(GoToUserApplicationSettingsCommand));

        private ICommand _goToLanguageSettingsCommand;
        public ICommand GoToLanguageSettingsCommand => _goToLanguageSettingsCommand ?? (_goToLanguageSettingsCommand = new Command(async () => await GoToLanguageSettingsCommandAsync()));

        private ICommand _goToChangePasswordCommand;
        public ICommand GoToChangePasswordCommand => _goToChangePasswordCommand ?? (_goToChangePasswordCommand = new Command(async () => await GoToChangePasswordCommandAsync()));

        private ICommand _logoutCommand;
        public ICommand LogoutCommand => _logoutCommand ?? (_logoutCommand = new Command(async () => await LogoutCommandAsync()));

        public UserSettingsMenuPageViewModel(INavigationService navigationService,
            ISettingsManager settingsManager,
            ILogoutService logoutService
            ):base(navigationService)
        {
            _settingsManager = settingsManager;
            _logoutService = logoutService;
            AppVersion = AppInfo.VersionString;
            UsersEmail = _settingsManager.UsersEmail;
            CompanyName = _settingsManager.CompanyName;
            BussinesUnitName = _settingsManager.BusinessName;
            UserName = _settingsManager.UserName;
            // Password change is enabled only when the connection type ID is exactly 1.
            IsUserCanChangePassword = _settingsManager.ConnectionTypeId == 1;
        }

        private async Task GoToChangePasswordCommandAsync()
        {
            await NavigationService.NavigateAsync<ChangePasswordPageViewModel>();
        }

        private void GoToUserApplicationSettingsCommand()
        {
            // Opens the operating system's settings page for this app through Xamarin.Essentials.
            AppInfo.ShowSettingsUI();
        }

        private async Task GoToSettingsCommandAsync()
        {
            // Only this destination is guarded by a network check. When offline, the user gets a
            // no-internet alert and stays on the menu.
            if (WebServices.HasNetworkConnection())
            {
                await NavigationService.NavigateAsync<UserSettingsPageViewModel>();
            }
            else
            {
                await DialogService.AlertAsync(LocalizationStrings.TryAgain, LocalizationStrings.NoInternet, LocalizationStrings.OK);
            }
        }

        private async Task GoToLanguageSettingsCommandAsync()
        {
            // There is no network check here, because the language page handles being offline
            // itself by using its cached list.
            await NavigationService.NavigateAsync<LanguageSettingsPageViewModel>();
        }

        private Task LogoutCommandAsync()
        {
            // Returns the logout task directly, so the command's lambda awaits the whole logout
            // and data cleanup.
            return _logoutService.LogoutUserAndCleanAllDataAsync();
        }
    }
}
