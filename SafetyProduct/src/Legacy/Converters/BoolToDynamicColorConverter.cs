/*
 * Chooses a color from a bool, but TrueColor and FalseColor hold key names passed to
 * App.LookupColor. The lookup runs on every conversion, not when the keys are set. ConvertBack
 * throws, so use it only in one-way bindings.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Converters
{
    public class BoolToDynamicColorConverter: IValueConverter
    {
        public string TrueColor { get; set; }
        public string FalseColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value throws at the cast, and only the chosen key is looked up.
            return (bool)value ? App.LookupColor(TrueColor) : App.LookupColor(FalseColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
