/*
 * Fifteen title keys numbered 0 to 14 in declaration order. DefaultTitle is 0 and so the default;
 * each of the other fourteen names joins Error with an action and a target.
 */
namespace SafetyProduct.Legacy.Data.Enums
{
    public enum TitleCode
    {
        DefaultTitle,
        ErrorSaveFormTitle,
        ErrorUpdateFormTitle,
        ErrorCopyFormTitle,
        ErrorPreviewFormTitle,
        ErrorExpireFormTitle,
        ErrorReactivateFormTitle,
        ErrorDeleteFormTitle,
        ErrorDeleteDraftTitle,
        ErrorPublishDraftTitle,
        ErrorRestoreFormTitle,
        ErrorDeleteDocumentTitle,
        ErrorUpdateDocumentTitle,
        ErrorApproveSdsRequestTitle,
        ErrorRejectSdsRequestTitle
    }
}
