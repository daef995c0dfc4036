// Stand-in for IsoNames: country names from .NET's region data (ICU), in the language of the given culture.
using System;
using System.Globalization;

namespace IsoNames
{
    public static class CountryNames
    {
        public static string GetName(CultureInfo culture, string countryCode)
        {
            if (string.IsNullOrWhiteSpace(countryCode)) return null;
            RegionInfo region;
            try { region = new RegionInfo(countryCode); } catch (ArgumentException) { return null; }
            if (culture == null || culture.TwoLetterISOLanguageName == "en" || culture.Equals(CultureInfo.InvariantCulture)) return region.EnglishName;
            var saved = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = culture;
                var name = new CultureInfo("und-" + region.TwoLetterISORegionName).DisplayName;
                int open = name.LastIndexOfAny(new[] { '(', '（' }), close = name.LastIndexOfAny(new[] { ')', '）' });
                return open >= 0 && close > open ? name.Substring(open + 1, close - open - 1) : region.EnglishName;
            }
            catch (CultureNotFoundException) { return region.EnglishName; }
            finally { CultureInfo.CurrentUICulture = saved; }
        }
    }
}
