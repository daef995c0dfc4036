/*
 * Edits the current user's phone number, text-message switch and alert settings. OnNavigatingTo
 * loads them through IUserSettingsService, and SetPhone splits the stored number into a country
 * and a national part. The Save command writes the edited values back into that same loaded object
 * and sends it. Every real change of phone or country runs ValidatePhone, which rechecks the
 * number with libphonenumber, counts it as verified only while the full number equals
 * _verifiedPhone, and switches text messages off whenever it is not verified. The verify flow sets
 * _verifiedPhone after the popup succeeds and then revalidates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using PhoneNumbers;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Contracts.Data;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.Data.Remote.Services.User;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.ViewModels.PopupViewModels;
using SafetyProduct.Views.PopupPages;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.UserSettings
{
    public class UserSettingsPageViewModel : NewBaseViewModel
    {
        private readonly IUserSettingsService _userSettingsService;
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// Response object from the last successful load; Save mutates and resends it, and while it
        /// is null (no load, or a failed one) Save does nothing.
        /// </summary>
        private UserSettingsModelResponse _userSettings;
        /// <summary>
        /// Full "+&lt;code&gt;&lt;national&gt;" number last confirmed, either from the server on
        /// load or by the verify popup; editing the number away from it drops IsVerified, and
        /// typing it back restores it.
        /// </summary>
        private string _verifiedPhone;
        private ObservableRangeCollection<UserAlertSettingViewModel> _alertsCollection = new ObservableRangeCollection<UserAlertSettingViewModel>();
        private string _phoneNumber;
        private CountryModel _selectedCountry;
        private PhoneNumber _phoneObject;
        private bool _isValidPhoneNumber;
        private bool _isVerified;
        private bool _isEnableTextMessage;
        private ICommand _tappedOnSelectedCountry;
        private ICommand _clearPhoneCommand;
        private ICommand _verifyCommand;
        private ICommand _enableTextMessageCommand;
        private ICommand _saveSettingsCommand;
        private ICommand _closeCommand;

        public UserSettingsPageViewModel(INavigationService navigationService, IUserSettingsService userSettingsService, ISettingsManager settingsManager)
            : base(navigationService)
        {
            _userSettingsService = userSettingsService;
            _settingsManager = settingsManager;
            // Gives validation a region before the load arrives, using the company's country.
            _selectedCountry = CountryUtils.GetCountryByISOCode(settingsManager.CompanyCountryIsoName);
        }

        public ObservableRangeCollection<UserAlertSettingViewModel> AlertsCollection
        {
            get => _alertsCollection;
            set => SetProperty(ref _alertsCollection, value);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                // SetProperty returns true only on an actual change, so validation runs only on
                // real edits.
                if (SetProperty(ref _phoneNumber, value))
                {
                    ValidatePhone();
                }
            }
        }

        public CountryModel SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                if (SetProperty(ref _selectedCountry, value))
                {
                    ValidatePhone();
                }
            }
        }

        public PhoneNumber PhoneObject
        {
            get => _phoneObject;
            set => SetProperty(ref _phoneObject, value);
        }

        public bool IsValidPhoneNumber
        {
            get => _isValidPhoneNumber;
            set
            {
                if (SetProperty(ref _isValidPhoneNumber, value))
                {
                    // AlertText is computed from this flag, so its change must be raised by hand.
                    RaisePropertyChanged(nameof(AlertText));
                }
            }
        }

        /// <summary>
        /// A blank number also counts as invalid, so the format message shows for an empty field
        /// too.
        /// </summary>
        public string AlertText => IsValidPhoneNumber ? string.Empty : LocalizationStrings.PhoneIsInIncorrectFormat;

        public bool IsVerified
        {
            get => _isVerified;
            set => SetProperty(ref _isVerified, value);
        }

        public bool IsEnableTextMessage
        {
            get => _isEnableTextMessage;
            set => SetProperty(ref _isEnableTextMessage, value);
        }

        public ICommand TappedOnSelectedCountry => _tappedOnSelectedCountry ?? (_tappedOnSelectedCountry = new Command(async () => await SelectCountryAsync()));

        /// <summary>
        /// Goes through the setter, so validation runs and also clears verification and text
        /// messages.
        /// </summary>
        public ICommand ClearPhoneCommand => _clearPhoneCommand ?? (_clearPhoneCommand = new Command(() => PhoneNumber = string.Empty));

        public ICommand VerifyCommand => _verifyCommand ?? (_verifyCommand = new Command(async () => await VerifyPhoneAsync()));

        public ICommand EnableTextMessageCommand => _enableTextMessageCommand ?? (_enableTextMessageCommand = new Command(async () => await ToggleTextMessageAsync()));

        public ICommand SaveSettingsCommand => _saveSettingsCommand ?? (_saveSettingsCommand = new Command(async () => await SaveSettingsAsync()));

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new Command(async () => await NavigationService.GoBackAsync()));

        /// <summary>
        /// The override returns void, so navigation does not wait for the load to finish.
        /// </summary>
        public override async void OnNavigatingTo(NavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            await LoadSettingsAsync();
        }

        /// <summary>
        /// Example: country code 44 and PhoneNumber " 7911 123456 " give "+447911 123456"; Trim
        /// removes only outer spaces. A null country gives just "+" plus the number.
        /// </summary>
        private string FullPhoneNumber => $"+{SelectedCountry?.CountryCode}{PhoneNumber?.Trim()}";

        private async Task LoadSettingsAsync()
        {
            IResponseData<UserSettingsModelResponse> response;
            // The loading indicator closes when the using block ends, before any error alert is
            // shown.
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                response = await _userSettingsService.GetUserCurrentSettingsSettingsAsync();
            }

            // On failure _userSettings stays null and the initial company country is kept.
            if (response == null || !response.IsSuccess || response.Data == null)
            {
                await DialogService.AlertAsync(response?.ErrorMessage ?? LocalizationStrings.SomethingWentWrong, LocalizationStrings.Error, LocalizationStrings.OK);
                return;
            }

            _userSettings = response.Data;
            SetPhone(_userSettings.PhoneNumber, _userSettings.IsoCountryCode);
            // Taken after SetPhone so it matches the same national-number form that ValidatePhone
            // compares against.
            _verifiedPhone = _userSettings.IsPhoneVerified == true ? FullPhoneNumber : null;
            // Set before ValidatePhone, which switches it back off if the number is not verified.
            IsEnableTextMessage = _userSettings.IsEnableTextMessage == true;
            ValidatePhone();
            // A null alert list from the server becomes an empty collection.
            AlertsCollection = NotificationSettingsAdapter.SettingsFromBackEndToUI(_userSettings.Alerts ?? new List<UserAlertSettingModel>());
        }

        /// <summary>
        /// Picks the country from isoCode, or from the company when isoCode is blank, and reduces
        /// phone to its national number. Only when no isoCode was stored does the number's own
        /// region replace that country. A number that fails to parse is kept as raw text.
        /// </summary>
        private void SetPhone(string phone, string isoCode)
        {
            var country = CountryUtils.GetCountryByISOCode(string.IsNullOrWhiteSpace(isoCode) ? _settingsManager.CompanyCountryIsoName : isoCode);
            var national = phone;
            if (!string.IsNullOrWhiteSpace(phone))
            {
                try
                {
                    var util = PhoneNumberUtil.GetInstance();
                    var parsed = util.Parse(phone, country.TwoLetterISORegionName.ToUpperInvariant());
                    // NationalNumber is numeric, so any leading zero is lost in this string.
                    national = parsed.NationalNumber.ToString();
                    var region = util.GetRegionCodeForNumber(parsed);
                    if (!string.IsNullOrEmpty(region) && string.IsNullOrWhiteSpace(isoCode))
                    {
                        country = CountryUtils.GetCountryByISOCode(region);
                    }
                }
                catch (NumberParseException)
                {
                }
            }

            // Fields are written directly and the change events raised by hand, so no
            // ValidatePhone runs with half-updated state; LoadSettingsAsync validates once after
            // _verifiedPhone is set.
            _selectedCountry = country;
            _phoneNumber = national;
            RaisePropertyChanged(nameof(SelectedCountry));
            RaisePropertyChanged(nameof(PhoneNumber));
        }

        /// <summary>
        /// Parses the full number against the selected region. IsPossibleNumber checks only that
        /// the length is plausible, not that the number is assigned. Blank input, a null country or
        /// a parse failure all leave it invalid.
        /// </summary>
        private void ValidatePhone()
        {
            var isValid = false;
            if (!string.IsNullOrWhiteSpace(PhoneNumber) && SelectedCountry != null)
            {
                try
                {
                    var util = PhoneNumberUtil.GetInstance();
                    var parsed = util.Parse(FullPhoneNumber, SelectedCountry.TwoLetterISORegionName.ToUpperInvariant());
                    isValid = util.IsPossibleNumber(parsed);
                }
                catch (NumberParseException)
                {
                }
            }

            IsValidPhoneNumber = isValid;
            // Example: with _verifiedPhone "+15551234567", changing any digit makes this false,
            // and the next line turns text messages off; restoring the digit brings back
            // IsVerified but not the text-message switch.
            IsVerified = isValid && _verifiedPhone == FullPhoneNumber;
            if (!IsVerified)
            {
                IsEnableTextMessage = false;
            }
        }

        /// <summary>
        /// The popup completes the TaskCompletionSource; a null result keeps the current country
        /// and a cancellation is ignored.
        /// </summary>
        private async Task SelectCountryAsync()
        {
            var task = new TaskCompletionSource<CountryModel>();
            await PopupNavigation.Instance.PushAsync(new ChooseCountryPopupPage(task));
            try
            {
                SelectedCountry = await task.Task ?? SelectedCountry;
            }
            catch (TaskCanceledException)
            {
            }
        }

        private async Task VerifyPhoneAsync()
        {
            if (!IsValidPhoneNumber)
            {
                await DialogService.AlertAsync(LocalizationStrings.FillPhoneInCorrectFormat, LocalizationStrings.Warning, LocalizationStrings.OK);
                return;
            }

            if (!WebServices.HasNetworkConnection())
            {
                await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);
                return;
            }

            // Captured before the popup so that _verifiedPhone records the number the code was
            // sent to.
            var phone = FullPhoneNumber;
            var popup = new VerifyPhonePopupPage("+" + SelectedCountry.CountryCode, PhoneNumber.Trim(), SelectedCountry.TwoLetterISORegionName);
            // The popup is shown only when its view model is the expected type and sending the
            // code succeeded.
            if (!(popup.BindingContext is VerifyPhonePopupPageViewModel popupViewModel) || !await popupViewModel.SendCodeAsync())
            {
                return;
            }

            await PopupNavigation.Instance.PushAsync(popup);
            // True only after a successful verification; ValidatePhone then sets IsVerified from
            // the stored number.
            if (await popupViewModel.VerificationTask)
            {
                _verifiedPhone = phone;
                ValidatePhone();
            }
        }

        private async Task ToggleTextMessageAsync()
        {
            // Turning on requires a verified number; turning off is always allowed.
            if (!IsEnableTextMessage && !IsVerified)
            {
                await DialogService.AlertAsync(LocalizationStrings.ExceptionCodeIsNotVerified, LocalizationStrings.Warning, LocalizationStrings.OK);
                return;
            }

            IsEnableTextMessage = !IsEnableTextMessage;
        }

        private async Task SaveSettingsAsync()
        {
            if (_userSettings == null)
            {
                return;
            }

            if (!WebServices.HasNetworkConnection())
            {
                await DialogService.AlertAsync(LocalizationStrings.OnlyOnlineUse, LocalizationStrings.Info, LocalizationStrings.OK);
                return;
            }

            // An empty number may be saved and is stored as null; only a non-empty invalid one
            // blocks the save.
            var hasPhone = !string.IsNullOrWhiteSpace(PhoneNumber);
            if (hasPhone && !IsValidPhoneNumber)
            {
                await DialogService.AlertAsync(LocalizationStrings.FillPhoneInCorrectFormat, LocalizationStrings.Warning, LocalizationStrings.OK);
                return;
            }

            _userSettings.PhoneNumber = hasPhone ? FullPhoneNumber : null;
            // The country is saved even when the number is empty.
            _userSettings.IsoCountryCode = SelectedCountry?.TwoLetterISORegionName;
            // For an empty number this is already false, because ValidatePhone treats blank input
            // as invalid.
            _userSettings.IsPhoneVerified = IsVerified;
            _userSettings.IsEnableTextMessage = IsEnableTextMessage;
            _userSettings.Alerts = NotificationSettingsAdapter.SettingsFromUIToBackEnd(AlertsCollection);

            IResponseData<bool?> response;
            using (DialogService.Loading(LocalizationStrings.Loading))
            {
                response = await _userSettingsService.SaveUserSettingsAsync(_userSettings);
            }

            // Only IsSuccess is checked; the bool value in Data is not read.
            if (response != null && response.IsSuccess)
            {
                await DialogService.AlertAsync(LocalizationStrings.SavedSuccesfylly, LocalizationStrings.Success, LocalizationStrings.OK);
                await NavigationService.GoBackAsync();
            }
            else
            {
                // Server messages are preferred, with localized defaults when they are missing.
                await DialogService.AlertAsync(response?.ErrorMessage ?? LocalizationStrings.SomethingWentWrong, response?.TitleMessage ?? LocalizationStrings.Error, LocalizationStrings.OK);
            }
        }
    }
}
