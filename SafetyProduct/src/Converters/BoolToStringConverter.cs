/*
 * Maps a boolean to one of two configurable texts for bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyProduct.Converters
{
    public class BoolToStringConverter : IValueConverter
    {
        public string PositiveText { get; set; }
        public string NegativeText { get; set; }

        /// <summary>
        /// Any value that is not a true bool, including null, shows NegativeText.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? PositiveText : NegativeText;
        /// <summary>
        /// Only text equal to PositiveText converts back to true; any other text converts to false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Equals(value as string, PositiveText);
    }
}
