/*
 * One-way binding converter that formats a DateTime or DateTimeOffset as text. It picks the
 * pattern from the localized resource strings according to DateFormatType, and ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using SafetyProduct.Enums;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Helpers.UI.Converters
{
  public class DateToDynamicStringFormatConverter : IValueConverter
  {
    public EDateTimeFormats DateFormatType { get; set; }

    #region IValueConverter implementation

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var resultString = string.Empty;

      if (value != null)
      {
        // OnlyDateWithoutBrakets and DateTimeShort resolve to the same pattern. A DateFormatType
        // without a case leaves the pattern empty, and ToString with an empty format falls back to
        // the general "G" format.
        switch (DateFormatType)
        {
          case EDateTimeFormats.OnlyDate:
            resultString = LocalizationStrings.DateTimeFormatShortWithBreckets;
            break;

          case EDateTimeFormats.OnlyDateWithoutBrakets:
            resultString = LocalizationStrings.DateTimeFormatShort;
            break;

          case EDateTimeFormats.DateTimeShort:
            resultString = LocalizationStrings.DateTimeFormatShort;
            break;

          case EDateTimeFormats.DateAndTime:
            resultString = LocalizationStrings.DateWithTimeFormatShortWithBreckets;
            break;

          case EDateTimeFormats.FullDayMonthTime:
            resultString = LocalizationStrings.LLLLMomentDateTime;
            break;

          case EDateTimeFormats.DateAndTimeWithoutBrakets:
            resultString = LocalizationStrings.DateWithTimeFormatNoBreckets;
            break;
        }

        if (value is DateTimeOffset)
        { 
          // Only the DateTime part is formatted, so the stored clock time is shown and the offset
          // is dropped, not converted to local time.
          var localDateTime = (DateTimeOffset)value;
          // Uses CultureInfo.DefaultThreadCurrentCulture instead of the binding's culture
          // argument; when that default is unset it is null, and the current culture is used.
          return localDateTime.DateTime.ToString(resultString, CultureInfo.DefaultThreadCurrentCulture);
        }
        else if (value is DateTime)
        {
          var localDateTime = (DateTime)value;
          return localDateTime.ToString(resultString, CultureInfo.DefaultThreadCurrentCulture);
        }
      }
      // Null or any other value type yields an empty string.
      return String.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
