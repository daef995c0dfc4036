/*
 * Negates booleans in both binding directions, so the converter is its own inverse; non-boolean
 * values, including null, pass through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyProduct.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value;
    }
}
