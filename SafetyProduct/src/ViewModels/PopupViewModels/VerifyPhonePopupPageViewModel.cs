/*
 * Runs the phone-verification popup. The caller sets PhoneNumber, CountryCodeNumber and
 * ISOCountryCode, calls SendCodeAsync, and then awaits VerificationTask. That task completes only
 * through CloseAsync: with true after the server accepts the entered code, or with false on
 * cancel. Resend goes through the same SendCodeAsync with the resend flag set. IsCanResendCode is
 * false while a send is in flight, so the resend button cannot start a second request.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Mvvm;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Data.Remote.Services.User;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.PopupViewModels
{
    public class VerifyPhonePopupPageViewModel : BindableBase
    {
        private readonly IUserSettingsService _userSettingsService;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Completed only by CloseAsync; TrySetResult means the first close decides the result and
        /// later closes are ignored.
        /// </summary>
        private readonly TaskCompletionSource<bool> _verificationTask = new TaskCompletionSource<bool>();
        private string _codeNumber;
        private bool _isCanResendCode = true;
        private ICommand _resendCodeCommand;
        private ICommand _doneCommand;
        private ICommand _cancelCommand;

        public VerifyPhonePopupPageViewModel(IUserSettingsService userSettingsService, IUserDialogs userDialogs)
        {
            _userSettingsService = userSettingsService;
            _userDialogs = userDialogs;
        }

        public string PhoneNumber { get; set; }

        public string CountryCodeNumber { get; set; }

        public string ISOCountryCode { get; set; }

        public Task<bool> VerificationTask => _verificationTask.Task;

        public string CodeNumber
        {
            get => _codeNumber;
            set => SetProperty(ref _codeNumber, value);
        }

        public bool IsCanResendCode
        {
            get => _isCanResendCode;
            set => SetProperty(ref _isCanResendCode, value);
        }

        public ICommand ResendCodeCommand => _resendCodeCommand ?? (_resendCodeCommand = new Command(async () => await SendCodeAsync(true)));

        public ICommand DoneCommand => _doneCommand ?? (_doneCommand = new Command(async () => await ValidateCodeAsync()));

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(async () => await CloseAsync(false)));

        public async Task<bool> SendCodeAsync(bool isResendCode = false)
        {
            // Disabled for the whole request and always re-enabled in the finally block, whether
            // the send succeeded, failed or threw.
            IsCanResendCode = false;
            try
            {
                using (_userDialogs.Loading(LocalizationStrings.Sending))
                {
                    var response = await _userSettingsService.SendVerificationCodeAsync(CountryCodeNumber, PhoneNumber, isResendCode);
                    // Both IsSuccess and Data must be true; a successful response whose Data is
                    // false is treated as a failure and shows an alert.
                    if (response?.IsSuccess == true && response.Data == true)
                    {
                        return true;
                    }

                    // The server's message and title are shown when present, otherwise a generic
                    // error.
                    await _userDialogs.AlertAsync(response?.ErrorMessage ?? LocalizationStrings.SomethingWentWrong, response?.TitleMessage ?? LocalizationStrings.Error, LocalizationStrings.OK);
                    return false;
                }
            }
            finally
            {
                IsCanResendCode = true;
            }
        }

        private async Task ValidateCodeAsync()
        {
            // A blank code is rejected before any request is made.
            if (string.IsNullOrWhiteSpace(CodeNumber))
            {
                await _userDialogs.AlertAsync(LocalizationStrings.EnterVerificationCode, LocalizationStrings.Warning, LocalizationStrings.OK);
                return;
            }

            using (_userDialogs.Loading(LocalizationStrings.Loading))
            {
                // The code is trimmed, so "123 " is sent as "123".
                var response = await _userSettingsService.ValidateVerificationCodeAsync(CountryCodeNumber, PhoneNumber, CodeNumber.Trim(), ISOCountryCode);
                if (response?.IsSuccess == true && response.Data == true)
                {
                    // Closes while the loading dialog is still up; the dialog is dismissed once
                    // the using block exits.
                    await CloseAsync(true);
                    return;
                }

                // On rejection the popup stays open so the user can correct the code or resend it.
                await _userDialogs.AlertAsync(response?.ErrorMessage ?? LocalizationStrings.ExceptionCodeInvalidCode, response?.TitleMessage ?? LocalizationStrings.Error, LocalizationStrings.OK);
            }
        }

        private async Task CloseAsync(bool isVerified)
        {
            // Pops first, so a caller awaiting VerificationTask resumes only after the popup is
            // gone.
            await PopupNavigation.Instance.PopAsync();
            _verificationTask.TrySetResult(isVerified);
        }
    }
}
