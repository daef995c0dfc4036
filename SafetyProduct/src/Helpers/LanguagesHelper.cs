/*
 * Builds, on each call, a new list of the eight supported languages, each pairing a fixed numeric
 * ID with the display name that ToName() gives for a LanguagesEnumeration value.
 */
using System.Collections.Generic;
using Prism.Navigation;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Enums;
using SafetyProduct.Localization;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;

namespace SafetyProduct.Helpers
{
    public static class LanguagesHelper
    {
        public static List<Models.UserSettings.NameApiModel> GetSupportetLanguagesList()
        {
            // The IDs run 1 to 5 and then 7 to 9, with 6 unused. An item's ID is therefore its
            // zero-based list position plus one for the first five entries, and plus two from the
            // sixth on.
            const long englishUSCulture = 1;
            const long spanishMexicoCulture = 2;
            const long frenchCanadaCulture = 3;
            const long germanGermanCulture = 4;
            const long russianCulture = 5;
            const long chineseSimplifiedCulture = 7;
            const long italianCulture = 8;
            const long portugueseCulture = 9;

            // Entries stay in ID order and are not sorted by name.
            var supportedLanguagesList = new List<Models.UserSettings.NameApiModel>
            {
                new Models.UserSettings.NameApiModel()
                    { ID = englishUSCulture, Name = LanguagesEnumeration.enUS.ToName() },
                new Models.UserSettings.NameApiModel()
                    { ID = spanishMexicoCulture, Name = LanguagesEnumeration.esUS.ToName() },
                new Models.UserSettings.NameApiModel()
                    { ID = frenchCanadaCulture, Name = LanguagesEnumeration.frCA.ToName() },
                new Models.UserSettings.NameApiModel()
                    { ID = germanGermanCulture, Name = LanguagesEnumeration.deDe.ToName() },
                new Models.UserSettings.NameApiModel()
                    { ID = russianCulture, Name = LanguagesEnumeration.ruRu.ToName() },
                new Models.UserSettings.NameApiModel()
                    { ID = chineseSimplifiedCulture, Name = LanguagesEnumeration.zhHans.ToName() },
                new Models.UserSettings.NameApiModel()
                    { ID = italianCulture, Name = LanguagesEnumeration.itIT.ToName() },
                new Models.UserSettings.NameApiModel()
                    { ID = portugueseCulture, Name = LanguagesEnumeration.ptPT.ToName() }
            };
            // Each call returns a fresh list, so a caller changing it does not affect later calls.
            return supportedLanguagesList;
        }
    }
}
