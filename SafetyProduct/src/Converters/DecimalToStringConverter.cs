/*
 * Shows decimals in the binding culture, and parses entry text back to a nullable decimal.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyProduct.Converters
{
    public class DecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is decimal d ? d.ToString(culture) : value?.ToString();

        /// <summary>
        /// Commas become dots and parsing uses invariant culture, so "1,5" and "1.5" both give 1.5;
        /// unparsable text gives null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            decimal.TryParse((value as string)?.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : (decimal?)null;
    }
}
