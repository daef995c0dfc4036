/*
 * Turns two bound values into the image source "on" when both count as on, and "off" otherwise.
 */
using System;
using System.Globalization;
using SafetyProduct.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Converters
{
    public class MultiBindingToSourceConverter : IMultiValueConverter, IMarkupExtension
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) =>
            ImageSource.FromFile(values?.Length > 1 && IsOn(values[0]) && IsOn(values[1]) ? "on" : "off");

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => null;

        public object ProvideValue(IServiceProvider serviceProvider) => this;

        /// <summary>
        /// Bools count as their own value, switcher status only when Activated, and ints when
        /// nonzero; anything else, including null, is off.
        /// </summary>
        static bool IsOn(object value) => value switch
        {
            bool b => b,
            SwitcherButtonStatus s => s == SwitcherButtonStatus.Activated,
            int i => i != 0,
            _ => false
        };
    }
}
