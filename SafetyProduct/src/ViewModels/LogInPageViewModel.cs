/*
 * Drives sign-in. The constructor fills the language list and applies its first entry. The log-in
 * command runs an OAuth login, stores the tokens and the user's email in settings, then asks the
 * user service for the account status. That status leads to a warning, to the change-password
 * page, or to FinishLogin, which copies the token into the static WebServices state, loads company
 * and language data and resets navigation to the report selection page. The remaining commands
 * only forward to the redirect service.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using SafetyProduct.Contracts.Aoth0;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.WebServices;
using Xamarin.Forms;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Resources;
using SafetyProduct.Data.Remote.Services.GetAllDataService;
using Prism.Ioc;
using SafetyProduct.Data.Remote.Services.User;
using SafetyProduct.Models.UserSettings;
using IdentityModel.OidcClient;
using SafetyProduct.Helpers;
using SafetyProduct.Contracts.LocalisationServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Enums;
using SafetyProduct.ViewModels.LogIn;

namespace SafetyProduct.ViewModels
{
    public class LogInPageViewModel : NewBaseViewModel
    {
        private readonly IOAuthService _ioAuthLogin;
        private readonly IUserSettingsService _userService;
        private readonly IGetAllData _getallDataService;
        private readonly ISettingsManager _settings;
        private readonly ILegacyCompanyProviderService _legacyCompanyService;
        private readonly IRedirectService _redirectService;
        private readonly ILocalizationService _localizationService;

        private NameApiModel _selectedLanguage;
        private List<NameApiModel> _languagesCollection;

        private ICommand _logInCommand;
        private ICommand _forgotPasswordCommand;
        private ICommand _termsAndConditionCommand;
        private ICommand _privacyPolicyCommand;

        private bool isDebugMessage;
        private string loginErrorMessage;

        public NameApiModel SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                // Every set, including the first one made in SetSupportedLanguages, also switches
                // the localization service to this item's ID cast to int.
                SetProperty(ref _selectedLanguage, value);
                LanguageChange((int)value.ID);
            }
        }

        public List<NameApiModel> LanguagesCollection
        {
            get
            {
                return _languagesCollection;
            }
            set
            {
                SetProperty(ref _languagesCollection, value);
            }
        }

        /// <summary>
        /// Read once in the constructor from Xamarin.Essentials and never changed afterwards.
        /// </summary>
        public string AppVersion { get; private set; }

        public LogInPageViewModel(INavigationService navigationService,
                                    IContainerProvider containerProvider,
                                    IOAuthService ioAuthLogin,
                                    ISettingsManager settings,
                                    IUserSettingsService userService,
                                    IGetAllData getallDataService,
                                    ILegacyCompanyProviderService legacyCompanyService,
                                    IRedirectService redirectService,
                                    ILocalizationService localizationService,
                                    IChangePasswordService changePasswordService) : base(navigationService)
        {
            _ioAuthLogin = ioAuthLogin;
            _getallDataService = getallDataService;
            _userService = userService;
            _settings = settings;
            _legacyCompanyService = legacyCompanyService;
            _redirectService = redirectService;
            _localizationService = localizationService;

            AppVersion = Xamarin.Essentials.AppInfo.VersionString;
            SetSupportedLanguages();
        }

        public ICommand LogInCommand
        {
            // Each command is created on its first read and cached, so every binding gets the same
            // instance.
            get { return _logInCommand ?? (_logInCommand = new Command(async () => await PerformLoginAsync())); }
        }

        public ICommand ForgotPasswordCommand
        {
            get { return _forgotPasswordCommand ?? (_forgotPasswordCommand = new Command(async () => await OpenForgotPasswordPageAsync())); }
        }

        public ICommand TermsAndConditionsCommand
        {
            get { return _termsAndConditionCommand ?? (_termsAndConditionCommand = new Command(async () => await OpenTermsAndConditionsAsync())); }
        }

        public ICommand PrivacyPolicyCommand
        {
            get { return _privacyPolicyCommand ?? (_privacyPolicyCommand = new Command(async () => await OpenPrivacyPolicyAsync())); }
        }

        private void SetSupportedLanguages()
        {
            LanguagesCollection = LanguagesHelper.GetSupportetLanguagesList();
            // Goes through the property rather than the field, so the first language in the
            // helper's list is applied to the localization service during construction.
            SelectedLanguage = LanguagesCollection.First();
        }

        private async Task PerformLoginAsync()
        {
            LoginResult idClaimsPrinciple = null;
            // The loading dialog covers only the network check and the login call, and it closes
            // when this block ends, before the result is examined.
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                try
                {
                    if (WebServices.HasNetworkConnection())
                    {
                        idClaimsPrinciple = await _ioAuthLogin.OpenLoginAsync();
                    }
                    else
                    {
                        await DialogService.AlertAsync(LocalizationStrings.NoNetworkCheckConnectionWarning, LocalizationStrings.NoInternet, LocalizationStrings.OK);
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the login call ends the attempt with no alert and leaves
                    // UsersEmail untouched.
                    return;
                }
            }

            // Cleared before the result is checked, so a null or error result still wipes the
            // email left by an earlier login.
            _settings.UsersEmail = string.Empty;

            // The no-network and exception paths have already returned, so null here means the
            // login call itself returned nothing.
            if (idClaimsPrinciple == null)
            {
                await DialogService.AlertAsync(LocalizationStrings.TryAgain, LocalizationStrings.SomethingWentWrong, LocalizationStrings.OK);
                return;
            }

            if (idClaimsPrinciple.IsError)
            {
                await DialogService.AlertAsync(idClaimsPrinciple.Error, LocalizationStrings.SomethingWentWrong, LocalizationStrings.OK);
            }
            else
            {
                // Stored in settings here; FinishLogin later copies the same identity token and
                // token type into WebServices.
                _settings.IdToken = idClaimsPrinciple.IdentityToken;
                _settings.TokenType = idClaimsPrinciple.TokenResponse.TokenType;

                var regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$", RegexOptions.IgnoreCase);
                if (!regex.IsMatch(idClaimsPrinciple.User.Identity.Name ?? string.Empty))
                {
                    // If there is no email claim either, UsersEmail stays empty and the status
                    // check still runs.
                    if (idClaimsPrinciple.User.Claims?.FirstOrDefault(c => c.Type == "email") != null)
                        _settings.UsersEmail = idClaimsPrinciple.User.Claims.FirstOrDefault(c => c.Type == "email").Value;
                }
                else
                {
                    _settings.UsersEmail = idClaimsPrinciple.User.Identity.Name;
                }

                await СheckUserStatusAsync(idClaimsPrinciple);
            }
        }

        private void LanguageChange(int languageId)
        {
            _localizationService.SetCurrentLanguage(languageId);
        }

        /// <summary>
        /// Shows the change-password notice, then opens that page with canGoToLoginPage set to true
        /// and the user's full name passed as userName.
        /// </summary>
        async Task NeedToBeChangedPasswordAsync(string userName)
        {
            await DialogService.AlertAsync(LocalizationStrings.ChangePasswordAlert, LocalizationStrings.WelcomeToFendenex, LocalizationStrings.OK);
            var navigationParameter = new NavigationParameters();
            navigationParameter.Add("canGoToLoginPage", true);
            navigationParameter.Add("userName", userName);
            await NavigationService.NavigateAsync<ChangePasswordPageViewModel>(navigationParameter, null, true);
        }

        public bool IsDebugMessage
        {
            get
            {
                return isDebugMessage;
            }
            set
            {
                SetProperty(ref isDebugMessage, value);
            }
        }

        public string LoginErrorMessage
        {
            get
            {
                return loginErrorMessage;
            }
            set
            {
                SetProperty(ref loginErrorMessage, value);
            }
        }

        private async Task СheckUserStatusAsync(LoginResult loginResponse)
        {
            // Refreshes client configuration and clears the current user data held by WebServices
            // before requesting the status of the account that just signed in.
            _legacyCompanyService?.RefreshClientConfig();
            WebServices.ClearCurrentUserData();
            IResponseData<Legacy.Data.WebServices.ResponseObjects.UserStatusResponse> userStatus = null;
            using (DialogService.Loading(LocalizationStrings.LoginLoading))
            {
                userStatus = await _userService?.GetLoginUserStatusAsync();

            }

            // The checks run in order and each returns after its dialog, so a later check only
            // sees accounts the earlier ones let through: inactive accounts stop first, then
            // active but restricted ones.
            if (userStatus?.Data != null)
            {
                if (userStatus?.Data != null && !userStatus.Data.IsAcive)
                {
                    await DialogService.AlertAsync(LocalizationStrings.DeactivatedAccountErrorText, LocalizationStrings.Warning, LocalizationStrings.OK);
                    return;
                }
            }

            if (userStatus?.Data != null)
            {
                if (userStatus?.Data != null && userStatus.Data.IsAcive && userStatus.Data.IsRestricted)
                {
                    await DialogService.AlertAsync(LocalizationStrings.RestrictedUserError, LocalizationStrings.Warning, LocalizationStrings.OK);
                    return;
                }
            }

            if (userStatus?.Data != null)
            {
                // Only active, unrestricted accounts get this far. For example, IsAcive true,
                // IsRestricted false and IsRequirePasswordChange true leads to the change-password
                // page, and FinishLogin is not called.
                if (userStatus?.Data != null && userStatus.Data.IsRequirePasswordChange)
                {
                    _settings.UserName = userStatus.Data.FullName;
                    await NeedToBeChangedPasswordAsync(_settings.UserName);
                    return;
                }
            }

            if (userStatus?.Data != null)
            {
                if (userStatus?.Data != null && userStatus.Data.IsAcive && !userStatus.Data.IsRestricted)
                {
                    // Sends device data, then finishes the login using the tokens from the OAuth
                    // result.
                    _userService.SendDeviceDataAsync();
                    await FinishLogin(loginResponse);
                    return;
                }
            }

            // Reached when no branch above returned. A response without Data whose Code is
            // NoDataFound shows the create-account text, while a missing response or any other
            // code keeps this generic message.
            var fallbackMessage = LocalizationStrings.SomethingWentWrong;

            if (userStatus?.Data != null)
            {
                if (userStatus.Data.IsAcive && userStatus.Data.IsRestricted)
                {
                    fallbackMessage = LocalizationStrings.RestrictedAccountErrorText;
                }
                else if (!userStatus.Data.IsAcive)
                {
                    fallbackMessage = LocalizationStrings.DeactivatedAccountErrorText;
                }
            }
            else if (userStatus?.Data == null && userStatus != null && userStatus.Code == EResponseCode.NoDataFound)
            {
                fallbackMessage = LocalizationStrings.CreateAccountAlert;
            }

            await DialogService.AlertAsync(fallbackMessage, LocalizationStrings.Warning, LocalizationStrings.OK);
        }

        async Task FinishLogin(LoginResult responseData)
        {
            // Copies the token into the static WebServices state before the data calls, then loads
            // company data and language settings under one loader.
            WebServices.TokenString = responseData.IdentityToken;
            WebServices.TokenType = responseData.TokenResponse.TokenType;

            ResponseResult result;
            using (DialogService.Loading(LocalizationStrings.GettingCompanyDataLoaderTitle))
            {
                result = await _getallDataService.GetAllCompanyDataAsync();
                await _getallDataService.GetLanguageSettingsAsync();
            }

            // A null result, or a failure that carries FailedResponse, shows its ErrorMessage, or
            // the generic text if that is null. A failure without FailedResponse passes through
            // and neither alerts nor navigates.
            if (result == null || (result != null && !result.IsSucces && result.FailedResponse != null))
            {
                await DialogService.AlertAsync(result?.FailedResponse?.ErrorMessage ?? LocalizationStrings.SomethingWentWrong, LocalizationStrings.Error, LocalizationStrings.OK);
                return;
            }

            if (result.IsSucces)
            {
                // Resets the shared report type before replacing the navigation stack with the
                // report selection page inside a base navigation page.
                ReportData.SharedInstance.CurrentReportType = ReportTypeEnumeration.None;
                await NavigationService.InitStackNavigation<BaseNavigationPageViewModel, SelectReportPageViewModel>(null, true);
            }
        }

        private async Task OpenPrivacyPolicyAsync()
        {
            // This and the two methods below only forward to the redirect service, which decides
            // what is opened.
            await _redirectService.OpenPrivacyPolicyAsync();
        }

        private async Task OpenForgotPasswordPageAsync()
        {
            await _redirectService.OpenForgotPasswordPageAsync();
        }

        private async Task OpenTermsAndConditionsAsync()
        {
            await _redirectService.OpenTermsAndConditionsAsync();
        }
    }
}
