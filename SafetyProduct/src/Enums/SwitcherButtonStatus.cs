/*
 * Two states of a switcher button: activated (0) or deactivated (1).
 */
namespace SafetyProduct.Enums
{
    public enum SwitcherButtonStatus
    {
        Activated,
        Deactivated
    }
}
