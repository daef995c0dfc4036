/*
 * Four utility values numbered 0 to 3; SelectAllQuestion is the default.
 */
namespace SafetyProduct.Legacy.Data.Enums
{
    public enum UtilityType
    {
        SelectAllQuestion,
        SelectAllYesNoQuestion,
        YesNoTitleQuestion,
        SubSectionHeader
    }
}
