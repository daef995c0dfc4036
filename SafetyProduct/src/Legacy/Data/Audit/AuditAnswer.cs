/*
 * Answer states of an audit item, with None first as the default value 0.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public enum AuditAnswer
    {
        None,
        Pass,
        Fail,
        NA,
        FailResolved
    }
}
