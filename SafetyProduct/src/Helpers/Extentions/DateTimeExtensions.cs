/*
 * Formats a DateTime for the API as date, literal T, time and a literal Z, without converting the
 * value to UTC.
 */
using System;

namespace SafetyProduct.Helpers.Extentions
{
    public static class DateTimeExtensions
    {
        public static string ToApiDateTimeOffset(this DateTime dateTime) => dateTime.ToString("yyyy-MM-ddTHH:mm:ssZ");
    }
}
