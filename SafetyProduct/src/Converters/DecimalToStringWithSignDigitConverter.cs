/*
 * Converts decimals for an entry while tolerating half-typed signed numbers during editing.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyProduct.Converters
{
    public class DecimalToStringWithSignDigitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is decimal d ? d.ToString(culture) : value?.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (value as string)?.Trim().Replace(',', '.');
            // Empty or blank text clears the bound value to null.
            if (string.IsNullOrEmpty(text)) return null;
            // A lone "-" or a trailing dot such as "3." returns DoNothing, so the source keeps its
            // value while the user types.
            if (text == "-" || text.EndsWith(".")) return BindingBase.DoNothing;
            // Only a sign and a decimal point are allowed, so thousands separators or inner spaces
            // also leave the source unchanged.
            return decimal.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var d) ? d : BindingBase.DoNothing;
        }
    }
}
