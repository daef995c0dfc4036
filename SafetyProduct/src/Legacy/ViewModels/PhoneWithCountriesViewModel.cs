/*
 * Holds the phone number and country of one audit question and checks whether the stored number is
 * plausible. The constructor copies the question's phone, picks a country from its ISO code, and
 * when a number exists, parses it with libphonenumber using that country. Tapping the country
 * opens a popup that returns the new country through a TaskCompletionSource. A parse failure keeps
 * the earlier PhoneObject and IsValidPhoneNumber values.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using SafetyProduct.CustomControls.CountrySelectionControl;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Utilities;
using SafetyProduct.ViewModels;
using SafetyProduct.Views.PopupPages;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class PhoneWithCountriesViewModel : BaseViewModel
    {
        private readonly AuditQuestion _question;
        string _phone;
        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }
        #region CountrySelection
        CountryModel _selectedCountry;
        public CountryModel SelectedCountry
        {
            get => _selectedCountry;
            set
            {
                SetProperty(ref _selectedCountry, value);
            }
        }
        PhoneNumbers.PhoneNumber _phoneObject;
        public PhoneNumbers.PhoneNumber PhoneObject
        {
            get => _phoneObject;
            set => SetProperty(ref _phoneObject, value);
        }

        bool _isValidPhoneNumber;
        public bool IsValidPhoneNumber
        {
            get => _isValidPhoneNumber;
            set => SetProperty(ref _isValidPhoneNumber, value);
        }

        public ICommand TappedOnSelectedCountry { get; set; } 

        #endregion
        public PhoneWithCountriesViewModel(INavigation navigation, AuditQuestion question) : base(navigation)
        {
            _question = question;
            SetPhone();

        }
        /// <summary>
        /// A null phone becomes an empty string, so the whitespace check below never sees null.
        /// </summary>
        void SetPhone()
        {
            Phone = _question.Phone ?? string.Empty;

            TappedOnSelectedCountry = new Command(async () => await TappedOnSelectedCountryAsync());
            // Both null and empty ISO codes fall back to the US entry.
            if (string.IsNullOrEmpty(_question.PhoneISOCode))
            {
                //default US
                SelectedCountry = CountryUtils.GetCountryByISOCode("us");
            }
            else
            {
                SelectedCountry = CountryUtils.GetCountryByISOCode(_question.PhoneISOCode);
            }
            // Validation runs only at construction; later edits to Phone or SelectedCountry do not
            // re-run it here.
            if (!string.IsNullOrWhiteSpace(Phone))
            {
                CheckIfPhoneExistsAndValid();
            }
        }
        void CheckIfPhoneExistsAndValid()
        {
            try
            {
                var phoneNumberUtil = PhoneNumbers.PhoneNumberUtil.GetInstance();
                // The text parsed is "+", then the country's calling code, then the typed digits;
                // calling code 44 with digits 2071234567 gives "+442071234567", with the country's
                // two-letter region as the default region.
                this.PhoneObject = phoneNumberUtil.ParseAndKeepRawInput("+" + (SelectedCountry.CountryCode + Phone), SelectedCountry?.TwoLetterISORegionName);
                // IsPossibleNumber checks length rules for the region only, so a true result does
                // not prove the number is assigned.
                this.IsValidPhoneNumber = phoneNumberUtil.IsPossibleNumber(this.PhoneObject);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The popup receives the TaskCompletionSource and is expected to complete it with the
        /// chosen country.
        /// </summary>
        private async Task TappedOnSelectedCountryAsync()
        {
            TaskCompletionSource<CountryModel> task = new TaskCompletionSource<CountryModel>();
            var chooseCountryPopupPage = new ChooseCountryPopupPage(task);
            await PopupNavigation.Instance.PushAsync(chooseCountryPopupPage);
            // PhoneObject is cleared as soon as the popup is shown, before a country is chosen.
            this.PhoneObject = null;
            // Waits until the popup sets a result; SelectedCountry becomes whatever it returns,
            // and the number is not re-validated.
            SelectedCountry = await task.Task;
        }
    }
}
