/*
 * Switches the app's UI culture, either from a numeric language id or from a CultureInfo, and
 * reads the current one back from the shared LocalizationResourceManager. Each setter applies the
 * culture first and then calls CountriesHelper to reset its localized country names, so the reset
 * runs against the new culture.
 */
using System.Collections.Generic;
using System.Globalization;
using SafetyProduct.Localization;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using Xamarin.Forms;

namespace SafetyProduct.Contracts.LocalisationServices
{
    public class LocalizationService : ILocalizationService
    {
        public List<NameApiModel> LanguagesCollection { get; set; }

        public CultureInfo GetCurrentLanguage()
        {
            return LocalizationResourceManager.Instance.CurrentCulture;
        }

        public void SetCurrentLanguage(int languageId)
        {
            var language = GetCurrentLanguageName(languageId);
            LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(language));
            CountriesHelper.GetInstance().ResetCountriesLocalizedNames();
        }
        
        public void SetCurrentLanguage(CultureInfo culture)
        {
            // Only the culture name is used; GetCultureInfo returns a cached read-only instance
            // for that name.
            var language = culture.Name;
            LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(language));
            CountriesHelper.GetInstance().ResetCountriesLocalizedNames();
        }
        
        private string GetCurrentLanguageName(int languageId)
        {
            var language = "en-US";
            // Maps server language ids to culture names. The ids are not contiguous: 6 has no case
            // and, like 0 or any other unknown id, falls to the default en-US, while 3 gives
            // fr-CA.
            switch (languageId)
            {
                case 1:
                    language = "en-US";
                    break;
                case 2:
                    language = "es-US";
                    break;
                case 3:
                    language = "fr-CA";
                    break;
                case 4:
                    language = "de-DE";
                    break;
                case 5:
                    language = "ru-Ru";
                    break;
                case 8:
                    language = "it-IT";
                    break;
                case 9:
                    language = "pt-PT";
                    break;
                case 7:
                    language = "zh-Hans";
                    break;
                case 10:
                    language = "vi-VN";
                    break;
                default:
                    language = "en-US";
                    break;
            }
            return language;
        }
    }
}
