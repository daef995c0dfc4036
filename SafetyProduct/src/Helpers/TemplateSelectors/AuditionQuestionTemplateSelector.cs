/*
 * Chooses the Xamarin.Forms DataTemplate used to render each audit question, with one settable
 * template property per question layout. Rules are tried in a fixed priority and the first match
 * returns. A Days unit type comes first, then the view model's UtilityType, then the question's
 * SubCategoryType, and last the question's AnswerType. An answer type that is not handled throws
 * NotSupportedException, so every question reaching the last switch must have a supported
 * FormatTypes value.
 */
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Enums;
using SafetyProduct.ViewModels;
using System;
using Xamarin.Forms;

namespace SafetyProduct.Helpers.TemplateSelectors
{
    public class AuditionQuestionTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is returned as it is, so a property left unset makes the selector return
        /// null for the questions routed to it.
        /// </summary>
        public DataTemplate ChoosingDataTemplate { get; set; }
        public DataTemplate SelectAllDataTemplate { get; set; }
        public DataTemplate TextDataTemplate { get; set; }
        public DataTemplate CheckDataTemplate { get; set; }
        public DataTemplate DigitsDataTemplate { get; set; }
        public DataTemplate SubSectionHeaderDataTemplate { get; set; }
        public DataTemplate PercentageDigitsDataTemplate { get; set; }
        public DataTemplate IntegerDataTemplate { get; set; }
        public DataTemplate YesNoDataTemplate { get; set; }
        public DataTemplate SelectAllYesNoDataTemplate { get; set; }
        public DataTemplate WebViewDataTemplate { get; set; }
        public DataTemplate YesNoWithAdditionalTextDataTemplate { get; set; }
        public DataTemplate HeaderYesNoWithAdditionalTextDataTemplate { get; set; }
        public DataTemplate PersonnelAssignmentDataTemplate { get; set; }
        public DataTemplate SignatureDataTemplate { get; set; }
        public DataTemplate MultyEmployeeListDataTemplate { get; set; }
        public DataTemplate PhotoListtDataTemplate { get; set; }
        public DataTemplate OneToFiveDataTemplate { get; set; }
        public DataTemplate ContractorCompletionStatusDataTemplate { get; set; }
        public DataTemplate DateDataTemplate { get; set; }
        public DataTemplate TimeDataTemplate { get; set; }
        public DataTemplate PhoneDataTemplate { get; set; }
        public DataTemplate MaskedEntryDataTemplate { get; set; }
        public DataTemplate MultiAssetSelectionDataTemplate { get; set; }

        /// <summary>
        /// item must be an AuditQuestionViewModel; anything else makes this cast throw
        /// InvalidCastException.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var auditQuestionVM = (AuditQuestionViewModel)item;

            Console.WriteLine($"Question: {auditQuestionVM.Question?.AnswerType}");

            // Days questions always get the integer template, ahead of any utility, subcategory or
            // answer type.
            if (auditQuestionVM.Question?.UnitType == AuditUnitType.Days)
            {
                return IntegerDataTemplate;
            }

            // UtilityType values without a case here fall through to the subcategory check instead
            // of returning.
            if (auditQuestionVM.UtilityType is not null)
            {
                switch (auditQuestionVM.UtilityType)
                {
                    case UtilityType.SelectAllQuestion:
                        return SelectAllDataTemplate;

                    case UtilityType.SubSectionHeader:
                        return SubSectionHeaderDataTemplate;

                    case UtilityType.SelectAllYesNoQuestion:
                        return SelectAllYesNoDataTemplate;

                    case UtilityType.YesNoTitleQuestion:
                        return HeaderYesNoWithAdditionalTextDataTemplate;
                }
            }

            // Subcategory takes precedence over answer type: a question with the YesNo subcategory
            // and a STRING answer type gets YesNoDataTemplate. When Question is null, ?. yields
            // null, no case matches, and the next switch throws NullReferenceException on
            // Question.AnswerType.
            switch (auditQuestionVM.Question?.SubCategoryType)
            {
                case EAuditSubCategoryType.YesNoWithAdditionalText:
                    return YesNoWithAdditionalTextDataTemplate;

                case EAuditSubCategoryType.YesNo:
                    return YesNoDataTemplate;

                case EAuditSubCategoryType.Procedure:
                    return WebViewDataTemplate;

                case EAuditSubCategoryType.PersonnelAssignment:
                    return PersonnelAssignmentDataTemplate;

                case EAuditSubCategoryType.Signature:
                    return SignatureDataTemplate;

                case EAuditSubCategoryType.EployeeList:
                    return MultyEmployeeListDataTemplate;

                case EAuditSubCategoryType.PhotoList:
                    return PhotoListtDataTemplate;

                case EAuditSubCategoryType.OneToFive:
                    return OneToFiveDataTemplate;

                case EAuditSubCategoryType.ContractorCompletionStatus:
                    return ContractorCompletionStatusDataTemplate;

                case EAuditSubCategoryType.MultiAssetSelection:
                    return MultiAssetSelectionDataTemplate;
            }

            switch (auditQuestionVM.Question.AnswerType)
            {
                case FormatTypes.CHOOSING:
                    return ChoosingDataTemplate;

                case FormatTypes.STRING:
                    // STRING answers use the masked-entry template only when the validation model
                    // has a mask; a missing validation model counts as no mask.
                    if (auditQuestionVM.Question.AnswerTypeModelForValidation?.Mask != null)
                        return MaskedEntryDataTemplate;

                    return TextDataTemplate;

                case FormatTypes.BOOL:
                    return CheckDataTemplate;

                case FormatTypes.DECIMAL:
                    // DECIMAL answers get the percentage template only for the Percentage unit;
                    // every other unit uses plain digits.
                    if (auditQuestionVM.Question.UnitType != AuditUnitType.Percentage)
                        return DigitsDataTemplate;
                    return PercentageDigitsDataTemplate;

                case FormatTypes.INTEGER:
                    return IntegerDataTemplate;

                case FormatTypes.DATE:
                    return DateDataTemplate;

                case FormatTypes.TIME:
                    return TimeDataTemplate;

                case FormatTypes.PHONE:
                    return PhoneDataTemplate;

                // Any answer type not listed, for example a new FormatTypes value, ends here, so
                // it needs its own case and template property.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
