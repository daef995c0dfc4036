/*
 * Units for an audit answer, with Undefined first as the default value 0.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public enum AuditUnitType
    {
        Undefined,
        Celsius,
        Fahrenheit,
        Percentage,
        Days
    }
}
