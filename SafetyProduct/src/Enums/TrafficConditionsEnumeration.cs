/*
 * An enum declared with no members, so no value has a name.
 */
namespace SafetyProduct.Enums
{
    public enum TrafficConditionsEnumeration
    {
    }
}
