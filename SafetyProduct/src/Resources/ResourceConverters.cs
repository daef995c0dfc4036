/*
 * Small Xamarin.Forms value converters for bindings: null and emptiness tests, an integer-to-text
 * round trip, a path-to-file-image conversion and a localized-string lookup. All of them except
 * the integer one are one-way and throw NotSupportedException from ConvertBack.
 */
using System;
using System.Globalization;
using SafetyProduct.Localization;
using Xamarin.Forms;

namespace SafetyProduct.Resources
{
    public class IsNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        /// <summary>
        /// Strings count only when non-empty, so " " gives true; any other non-null object gives
        /// true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string s ? s.Length > 0 : value != null;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class IntegerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value?.ToString();
        /// <summary>
        /// Parses with the binding culture and NumberStyles.Integer: " -12 " gives -12, while
        /// "1,000", "abc" or a non-string value give null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            int.TryParse(value as string, NumberStyles.Integer, culture, out var i) ? i : null;
    }

    public class ImageConverter : IValueConverter
    {
        /// <summary>
        /// Only a non-empty string becomes a FileImageSource; anything else gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is string path && path.Length > 0 ? new FileImageSource { File = path } : null;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class LocalizationConverter : IValueConverter
    {
        /// <summary>
        /// The bound value's text is used as the resource key in the shared
        /// LocalizationResourceManager.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => LocalizationResourceManager.Instance[value?.ToString()];
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
