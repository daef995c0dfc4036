/*
 * Audit form kinds, numbered from 1: standard or asset.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public enum EAuditFormTypes
    {
        Standard = 1,
        Asset = 2
    }
}
