/*
 * A lazily created, shared list of countries, one for each region the phone-number library
 * supports, sorted by display name and sorted again after the names are refreshed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PhoneNumbers;
using SafetyProduct.CustomControls.CountrySelectionControl;

namespace SafetyProduct.Utilities
{
    public class CountriesHelper
    {
        private static CountriesHelper _instance;

        private CountriesHelper()
        {
            CountriesCollection = Sorted(PhoneNumberUtil.GetInstance().GetSupportedRegions().Select(CountryUtils.GetCountryByISOCode));
        }

        /// <summary>
        /// Created on the first call and reused after that.
        /// </summary>
        public static CountriesHelper GetInstance() => _instance ?? (_instance = new CountriesHelper());

        public ObservableCollection<CountryModel> CountriesCollection { get; private set; }

        /// <summary>
        /// Refreshes each name in place from the current culture, then replaces the collection with
        /// a newly sorted one. The property raises no change notification, so anything holding the
        /// old instance keeps the old order.
        /// </summary>
        public void ResetCountriesLocalizedNames()
        {
            foreach (var country in CountriesCollection)
                country.CountryName = CountryUtils.GetCountryName(country.TwoLetterISORegionName);
            CountriesCollection = Sorted(CountriesCollection);
        }

        /// <summary>
        /// Orders by CountryName using the default, culture-sensitive string comparison.
        /// </summary>
        private static ObservableCollection<CountryModel> Sorted(System.Collections.Generic.IEnumerable<CountryModel> countries) =>
            new ObservableCollection<CountryModel>(countries.OrderBy(c => c.CountryName));
    }
}
