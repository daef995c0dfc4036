/*
 * Two request kinds, post or delete, with values 0 and 1.
 */
namespace SafetyProduct.Enums
{
    public enum ServiceTypeEnumeration
    {
        Post,
        Delete
    }
}
