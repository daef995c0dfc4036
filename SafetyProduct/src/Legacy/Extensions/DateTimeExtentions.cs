/*
 * Maps a moment.js format token to the app's localized .NET format string. Lowercase multi-letter
 * tokens use the short resource variants, and "LLL" through "llll" append a space and the time
 * format. For example, "lll" gives LLShortMoment + ' ' + TimeFormat, while "l" and "L" both give
 * the short date format. Any other token, including null, also falls back to DateTimeFormatShort.
 */
using Prism.Common;


using Xamarin.Forms;

namespace SafetyProduct.Legacy.Extensions
{
    public static class DateTimeExtentions
    {
        public static string DateTimeToMomentJS(this string momentJSFormat)
        {
            return momentJSFormat switch
            {
                "LT" => Resources.LocalizationStrings.TimeFormat,
                "LTS" => Resources.LocalizationStrings.TimeFormatWithSeconds,
                "l" => Resources.LocalizationStrings.DateTimeFormatShort,
                "L" => Resources.LocalizationStrings.DateTimeFormatShort,
                "LL" => Resources.LocalizationStrings.LLMoment,
                "ll" => Resources.LocalizationStrings.LLShortMoment,
                "LLL" => Resources.LocalizationStrings.LLMoment + ' ' + Resources.LocalizationStrings.TimeFormat,
                "lll" => Resources.LocalizationStrings.LLShortMoment + ' ' + Resources.LocalizationStrings.TimeFormat,
                "LLLL" => Resources.LocalizationStrings.LLLLMoment + ' ' + Resources.LocalizationStrings.TimeFormat,
                "llll" => Resources.LocalizationStrings.LLLLShortMoment + ' ' + Resources.LocalizationStrings.TimeFormat,
                _ => Resources.LocalizationStrings.DateTimeFormatShort,
            };
        }
    }
}
