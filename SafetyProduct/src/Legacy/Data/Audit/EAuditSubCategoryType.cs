/*
 * Audit sub-category kinds, numbered in order from 1, so FormattedAnswer is 1 and
 * MultiAssetSelection is 14; inserting a member renumbers the later ones.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public enum EAuditSubCategoryType
    {
        FormattedAnswer = 1,
        YesNo,
        YesNoWithAdditionalText,
        EployeeList,
        PersonnelAssignment,
        PhotoList,
        Signature,
        OneToFive,
        CheckQuestionsWithNone,
        Weather,
        SoilConditions,
        Procedure,
        ContractorCompletionStatus,
        MultiAssetSelection
    }
}
