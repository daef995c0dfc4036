/*
 * Five status values numbered 0 to 4; Incomplete is the default.
 */
namespace SafetyProduct.Legacy.Data.Enums
{
    public enum CategoryStatus
    {
        Incomplete,
        Pass,
        Fail,
        FailResolved,
        NA
    }
}
