/*
 * Declares TextStyleEnum, an enumeration that has no members.
 */
namespace SafetyProduct.Constants
{
    public enum TextStyleEnum
    {
    }
}
