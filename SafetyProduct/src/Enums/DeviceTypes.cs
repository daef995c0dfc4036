/*
 * Names the two mobile platforms, iOS and Android, as values.
 */
namespace SafetyProduct.Enums
{
    public enum DeviceTypes
    {
        iOS,
        Android
    }
}
