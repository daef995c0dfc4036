/*
 * Widget kinds with fixed ids 1, 2 and 5; no member has 3 or 4.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public enum AuditWidgetType
    {
        Question = 1,
        MultiAsset = 2,
        Procedure = 5
    }
}
