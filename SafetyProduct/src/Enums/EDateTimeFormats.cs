/*
 * Names six date and time formats; no format string is attached here.
 */
namespace SafetyProduct.Enums
{
    public enum EDateTimeFormats
    {
        OnlyDate,
        OnlyDateWithoutBrakets,
        DateTimeShort,
        DateAndTime,
        FullDayMonthTime,
        DateAndTimeWithoutBrakets
    }
}
