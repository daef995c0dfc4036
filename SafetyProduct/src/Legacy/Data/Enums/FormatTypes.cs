/*
 * Nine format values numbered 0 to 8; CHOOSING is the default.
 */
namespace SafetyProduct.Legacy.Data.Enums
{
    public enum FormatTypes
    {
        CHOOSING,
        STRING,
        SCORE,
        BOOL,
        DATE,
        INTEGER,
        DECIMAL,
        TIME,
        PHONE
    }
}
