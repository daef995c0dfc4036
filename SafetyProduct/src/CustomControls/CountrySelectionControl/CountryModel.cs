/*
 * Holds one country's display data for the country selection control. Each setter goes through
 * Prism's SetProperty, which raises PropertyChanged only when the value differs, so bound labels
 * and images update in place.
 */
using Prism.Mvvm;
using System.Windows.Input;

namespace SafetyProduct.CustomControls.CountrySelectionControl
{
    public class CountryModel : BindableBase
    {
        private string _flagUrl;
        private string _twoLetterISORegionName;
        private string _countryName;
        private string _countryCode;

        public string TwoLetterISORegionName
        {
            get => _twoLetterISORegionName;
            set => SetProperty(ref _twoLetterISORegionName, value);
        }

        public string FlagUrl
        {
            get => _flagUrl;
            set => SetProperty(ref _flagUrl, value);
        }

        public string CountryName
        {
            get => _countryName;
            set => SetProperty(ref _countryName, value);
        }

        public string CountryCode
        {
            get => _countryCode;
            set => SetProperty(ref _countryCode, value);
        }

        /// <summary>
        /// This is a plain auto-property, so assigning it raises no change notification and it
        /// should be set before binding.
        /// </summary>
        public ICommand SelectCountryCommand { get; set; }
    }
}
