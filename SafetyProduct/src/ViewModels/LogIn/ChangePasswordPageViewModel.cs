/*
 * Drives a change-password form: it checks the current, new and repeated passwords in a fixed
 * order, sends the trimmed values to IChangePasswordService, and then either logs out or goes
 * back. OnNavigatingTo sets the mode and the alert text from navigation parameters before the user
 * acts. The password rule is a regular expression built from the user name and e-mail read from
 * ISettingsManager in the constructor. Terms and privacy links are passed to IRedirectService.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.LogIn
{
    public class ChangePasswordPageViewModel : NewBaseViewModel
    {
        private readonly IRedirectService _redirectService;
        private readonly ISettingsManager _settingsManager;
        private readonly IChangePasswordService _changePasswordService;

        private string _usersEmail;
        private string _userName;
        private string _currentPassword;
        private string _newPassword;
        /// <summary>
        /// True when the page was opened with "canGoToLoginPage". After a successful change it
        /// makes the app log out instead of going back.
        /// </summary>
        private bool _isRequirechangePassword;
        private string _verifyNewPassword;
        private string _userAlertText;

        private ICommand _cancelCommand;
        private ICommand _resetPasswordCommand;
        private ICommand _termsAndConditionCommand;
        private ICommand _privacyPolicyCommand;

        public ChangePasswordPageViewModel(INavigationService navigationService, IChangePasswordService changePasswordService, IRedirectService redirectService, ISettingsManager settingsManager)
            : base(navigationService)
        {
            _changePasswordService = changePasswordService;
            _redirectService = redirectService;
            _settingsManager = settingsManager;
            // Read once here, so later changes to the settings do not reach the pattern built in
            // IsValidNewPasswordCheck.
            _userName = _settingsManager.UserName;
            _usersEmail = _settingsManager.UsersEmail;
        }

        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }

        public bool IsRequirechangePassword
        {
            get => _isRequirechangePassword;
            set => SetProperty(ref _isRequirechangePassword, value);
        }

        public string VerifyNewPassword
        {
            get => _verifyNewPassword;
            set => SetProperty(ref _verifyNewPassword, value);
        }

        public string UserAlertText
        {
            get => _userAlertText;
            set => SetProperty(ref _userAlertText, value);
        }

        /// <summary>
        /// Each command is created on first read and cached in its field, so every later read
        /// returns the same instance.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(async () => await CancelCommandAsync()));

        public ICommand ResetPasswordCommand => _resetPasswordCommand ?? (_resetPasswordCommand = new Command(async () => await ResetPasswordCommandAsync()));

        public ICommand TermsAndConditionsCommand => _termsAndConditionCommand ?? (_termsAndConditionCommand = new Command(async () => await OpenTermsAndConditionsAsync()));

        public ICommand PrivacyPolicyCommand => _privacyPolicyCommand ?? (_privacyPolicyCommand = new Command(async () => await OpenPrivacyPolicyAsync()));

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Only the key's presence matters; its value is never read.
            if (parameters.ContainsKey("canGoToLoginPage"))
            {
                IsRequirechangePassword = true;
            }

            if (parameters.ContainsKey("userName"))
            {
                var userName = parameters.GetValue<string>("userName");
                // For example, a "userName" of "ab" gives "ab " followed by the localized alert
                // title.
                UserAlertText = userName + " " + LocalizationStrings.ChangePasswordAlertTitle;
            }
        }

        /// <summary>
        /// Resets the password command async.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ResetPasswordCommandAsync()
        {
            // A failed check has already shown its own alert, so nothing more happens here.
            if (await ValidateAsync())
            {
                if (WebServices.HasNetworkConnection())
                {
                    IResponseData<int?> changePasswordResult = null;
                    var model = new ChangePasswordViewModel()
                    {
                        CurrentPassword = CurrentPassword.Trim(),
                        NewPassword = NewPassword.Trim(),
                        VerifyNewPassword = VerifyNewPassword.Trim()
                    };
                    // The loading indicator is disposed as soon as the service call completes,
                    // before any result alert is shown.
                    using (DialogService.Loading(LocalizationStrings.Loading))
                    {
                        changePasswordResult = await _changePasswordService.ChangePasswordAsync(model);
                    }

                    if (changePasswordResult != null && changePasswordResult.IsSuccess)
                    {
                        await DialogService.AlertAsync(LocalizationStrings.SavedSuccesfylly, LocalizationStrings.Success, LocalizationStrings.OK);
                        if (IsRequirechangePassword)
                        {
                            await ((App)Application.Current).LogoutAsync(false);
                        }
                        else
                        {
                            await NavigationService.GoBackAsync();
                        }
                    }
                    else
                    {
                        // A null result also reaches this branch, and then the alert gets a null
                        // message and title. All three fields are cleared so the user must type
                        // them again.
                        await DialogService.AlertAsync(changePasswordResult?.ErrorMessage, changePasswordResult?.TitleMessage, LocalizationStrings.OK);
                        CurrentPassword = string.Empty;
                        NewPassword = string.Empty;
                        VerifyNewPassword = string.Empty;
                    }
                }
                else
                {
                    await DialogService.AlertAsync(LocalizationStrings.TryAgain, LocalizationStrings.NoInternet, LocalizationStrings.OK);
                }
            }
        }

        /// <summary>
        /// Goes back to the previous page.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task CancelCommandAsync()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Validate new password.
        /// </summary>
        /// <returns>Result of the validation.</returns>
        private async Task<bool> ValidateAsync()
        {
            var isValid = false;
            // The checks run in order and stop at the first failure, each showing its own alert
            // and returning false.
            if (string.IsNullOrWhiteSpace(CurrentPassword))
            {
                await DialogService.AlertAsync(LocalizationStrings.CurrentPasswordRequired, LocalizationStrings.Warning, LocalizationStrings.OK);
                return isValid;
            }

            if (string.IsNullOrWhiteSpace(NewPassword))
            {
                await DialogService.AlertAsync(LocalizationStrings.NewPasswordRequired, LocalizationStrings.Warning, LocalizationStrings.OK);
                return isValid;
            }

            // This requirement check runs before the repeat-field check, so a weak new password is
            // reported even when the repeat field is empty.
            if (!IsValidNewPasswordCheck())
            {
                await DialogService.AlertAsync(LocalizationStrings.PasswordRequirements, LocalizationStrings.ChangePassword, LocalizationStrings.OK);
                return isValid;
            }

            if (string.IsNullOrWhiteSpace(VerifyNewPassword))
            {
                await DialogService.AlertAsync(LocalizationStrings.VerifyNewPasswordRequired, LocalizationStrings.Warning, LocalizationStrings.OK);
                return isValid;
            }

            // Trimmed values are compared, so "Abc12345 " and "Abc12345" match. On a mismatch the
            // new and repeated fields are cleared, but the current password is kept.
            if (NewPassword.Trim() != VerifyNewPassword.Trim())
            {
                await DialogService.AlertAsync(LocalizationStrings.NotmatchPasswords, LocalizationStrings.Warning, LocalizationStrings.OK);
                NewPassword = string.Empty;
                VerifyNewPassword = string.Empty;
                return isValid;
            }
            isValid = true;
            return isValid;
        }

        private async Task OpenPrivacyPolicyAsync()
        {
            await _redirectService.OpenPrivacyPolicyAsync();
        }

        private async Task OpenTermsAndConditionsAsync()
        {
            await _redirectService.OpenTermsAndConditionsAsync();
        }

        #region - Check Password -
        /// <summary>
        /// Expects _usersEmail to contain "@". The part before it and the user name are
        /// regex-escaped so that dots and other symbols match literally. Example: user name "ab"
        /// and e-mail local part "a.b" give the alternation "ab|a\.b"; when the two are equal, only
        /// one copy is used.
        /// </summary>
        public bool IsValidNewPasswordCheck()
        {
            var userNameFromEmail = Regex.Escape(_usersEmail.Substring(0, _usersEmail.IndexOf("@", StringComparison.Ordinal)));
            var userCharactersToValidate = Regex.Escape(_userName);
            if (userCharactersToValidate != userNameFromEmail)
            {
                userCharactersToValidate = userCharactersToValidate + "|" + userNameFromEmail;
            }
            // The negative lookahead rejects a password that contains either name or one of the
            // two fixed words anywhere. The three positive lookaheads need a match of [A-Z], [a-z]
            // and a digit, and .{8,} needs at least eight characters.
            var pattern = "^(?!.*(?:" + userCharactersToValidate + "|fendenex|password))(?=.*[A-Z])(?=.*[a-z])(?=.*\\d).{8,}$";
            // IgnoreCase applies to the whole pattern, including the excluded names. If matching
            // takes longer than 250 ms, Regex.IsMatch throws RegexMatchTimeoutException rather
            // than returning a result.
            return Regex.IsMatch(NewPassword, pattern, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }
        #endregion
    }
}
