/*
 * Kinds of list data, starting at 0 with Employees.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public enum EListDataType
    {
        Employees,
        Contractors,
        ProjectTemplate,
        AssetTemplate,
        Tag
    }
}
