/*
 * One-way converter that shows a value's ToString text and keeps null as null; converting back
 * throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SafetyProduct.Converters
{
    public class ToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString();
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
