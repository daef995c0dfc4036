/*
 * Declares an empty static class named Device in its own namespace.
 */
namespace SafetyProduct.Helpers.Devices
{
    public static class Device
    {
    }
}
