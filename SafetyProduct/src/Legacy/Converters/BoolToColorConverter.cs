/*
 * Picks one of two fixed colors from a bool binding value. A null or non-bool value makes the cast
 * throw, and ConvertBack always throws, so it only suits one-way bindings.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Converters
{
	public partial class BoolToColorConverter : IValueConverter
	{
		public Color TrueColor { get; set; }
		public Color FalseColor { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool)value ? TrueColor : FalseColor;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
