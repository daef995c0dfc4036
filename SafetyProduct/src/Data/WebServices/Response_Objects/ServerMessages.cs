/*
 * Static lookup tables that turn server error codes and title codes into localized text. Both
 * dictionaries are built once, when the class is first used, so each entry holds the string
 * LocalizationStrings returned at that moment. The properties have no setter, but the dictionaries
 * themselves stay mutable and are shared by every caller.
 */
using System.Collections.Generic;
using SafetyProduct.Legacy.Data.Enums;
using SafetyProduct.Resources;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public static class ServerMessages
    {
        /// <summary>
        /// Maps each ExceptionCode to its message. A code missing from this table makes the indexer
        /// throw KeyNotFoundException, so code that may meet unlisted values needs TryGetValue.
        /// ResponseObject keeps the server code as an int?, so the code has to be cast to
        /// ExceptionCode before a lookup. Adding the same key twice throws ArgumentException while
        /// the class initializes, and that surfaces as a TypeInitializationException on first
        /// access.
        /// </summary>
        public static Dictionary<ExceptionCode, string> Value { get; } = new Dictionary<ExceptionCode, string>
        {
          {ExceptionCode.Default, LocalizationStrings.ExceptionCodeDefault},
          {ExceptionCode.IncidentDeleted, LocalizationStrings.ExceptionCodeIncidentDeleted},
          {ExceptionCode.FormDeleted, LocalizationStrings.ExceptionCodeFormDeleted},
          {ExceptionCode.TaskDeleted, LocalizationStrings.ExceptionCodeTaskDeleted},
          {ExceptionCode.NotFound, LocalizationStrings.ExceptionCodeNotFound},
          {ExceptionCode.SchedulePeriod, LocalizationStrings.ExceptionCodeSchedulePeriod},
          {ExceptionCode.UserNotFound, LocalizationStrings.ExceptionCodeUserNotFound},
          {ExceptionCode.FormCompleted, LocalizationStrings.ExceptionCodeFormCompleted},
          {ExceptionCode.FormNotSaved, LocalizationStrings.ExceptionCodeFormNotSaved},
          {ExceptionCode.WrongImageFormat, LocalizationStrings.ExceptionCodeWrongImageFormat},
          {ExceptionCode.EmptyFile, LocalizationStrings.ExceptionCodeEmptyFile},
          {ExceptionCode.WrongPdfFormat, LocalizationStrings.ExceptionCodeWrongPdfFormat},
          {ExceptionCode.ErrorPdfUpload, LocalizationStrings.ExceptionCodeErrorPdfUpload},
          {ExceptionCode.ErrorModel, LocalizationStrings.ExceptionCodeErrorModel},
          {ExceptionCode.CredentialNotRestored, LocalizationStrings.ExceptionCodeCredentialNotRestored},
          {ExceptionCode.AuthenticationError, LocalizationStrings.ExceptionCodeAuthenticationError},
          {ExceptionCode.InvalidOrExpiredCode, LocalizationStrings.ExceptionCodeInvalidOrExpiredCode},
          {ExceptionCode.InvalidCode, LocalizationStrings.ExceptionCodeInvalidCode},
          {ExceptionCode.UnauthorizedAccess, LocalizationStrings.ExceptionCodeUnauthorizedAccess},
          {ExceptionCode.AccessDenied, LocalizationStrings.ExceptionCodeAccessDenied},
          {ExceptionCode.DeleteItem, LocalizationStrings.ExceptionCodeDeleteItem},
          {ExceptionCode.SDSError, LocalizationStrings.ExceptionCodeSDSError},
          {ExceptionCode.DuplicateFormName, LocalizationStrings.ExceptionCodeDuplicateFormName},
          {ExceptionCode.SchedulingRequired, LocalizationStrings.ExceptionCodeSchedulingRequired},
          {ExceptionCode.InactiveFacility, LocalizationStrings.ExceptionCodeInactiveFacility},
          {ExceptionCode.InactiveFacilityLocation, LocalizationStrings.ExceptionCodeInactiveFacilityLocation},
          {ExceptionCode.InactiveAsset, LocalizationStrings.ExceptionCodeInactiveAsset},
          {ExceptionCode.DraftPublished, LocalizationStrings.ExceptionCodeDraftPublished},
          {ExceptionCode.FormExpired, LocalizationStrings.ExceptionCodeFormExpired},
          {ExceptionCode.FormReactivated, LocalizationStrings.ExceptionCodeFormReactivated},
          {ExceptionCode.FormSubmitted, LocalizationStrings.ExceptionCodeFormSubmitted},
          {ExceptionCode.DeletionCompletedForm, LocalizationStrings.ExceptionCodeDeletionCompletedForm},
          {ExceptionCode.DeletionSubmittedForm, LocalizationStrings.ExceptionCodeDeletionSubmittedForm},
          {ExceptionCode.SubmitFormConcurrency, LocalizationStrings.ExceptionCodeSubmitFormConcurrency},
          {ExceptionCode.DocumentDeleted, LocalizationStrings.ExceptionCodeDocumentDeleted},
          {ExceptionCode.UnAcceptableFile, LocalizationStrings.ExceptionCodeUnAcceptableFile},       
          {ExceptionCode.IsNotVerified, LocalizationStrings.ExceptionCodeIsNotVerified},
          {ExceptionCode.PhoneRequired, LocalizationStrings.ExceptionCodePhoneRequired},
          {ExceptionCode.IncorrectPhone, LocalizationStrings.ExceptionCodeIncorrectPhone},

        };

        /// <summary>
        /// Maps TitleCode values to titles, with DefaultTitle giving the generic
        /// something-went-wrong text. Its keys come from TitleCode, an enum separate from
        /// ExceptionCode. The same rules apply here: an unlisted code throws on indexer lookup, and
        /// a duplicate key breaks class initialization. The SDS approve and reject entries read
        /// LocalizationStrings members that lack the TitleCode prefix the other entries use.
        /// </summary>
        public static Dictionary<TitleCode, string> Title { get; } = new Dictionary<TitleCode, string>
        {
          {TitleCode.DefaultTitle, LocalizationStrings.SomethingWentWrong},
          {TitleCode.ErrorSaveFormTitle, LocalizationStrings.TitleCodeErrorSaveForm},
          {TitleCode.ErrorUpdateFormTitle, LocalizationStrings.TitleCodeErrorUpdateForm},
          {TitleCode.ErrorCopyFormTitle, LocalizationStrings.TitleCodeErrorCopyForm},
          {TitleCode.ErrorPreviewFormTitle, LocalizationStrings.TitleCodeErrorPreviewForm},
          {TitleCode.ErrorExpireFormTitle, LocalizationStrings.TitleCodeErrorExpireForm},
          {TitleCode.ErrorReactivateFormTitle, LocalizationStrings.TitleCodeErrorReactivateForm},
          {TitleCode.ErrorDeleteFormTitle, LocalizationStrings.TitleCodeErrorDeleteForm},
          {TitleCode.ErrorDeleteDraftTitle, LocalizationStrings.TitleCodeErrorDeleteDraft},
          {TitleCode.ErrorPublishDraftTitle, LocalizationStrings.TitleCodeErrorPublishDraft},
          {TitleCode.ErrorRestoreFormTitle, LocalizationStrings.TitleCodeErrorRestoreForm},
          {TitleCode.ErrorDeleteDocumentTitle, LocalizationStrings.TitleCodeErrorDeleteDocument},
          {TitleCode.ErrorUpdateDocumentTitle, LocalizationStrings.TitleCodeErrorUpdateDocument},
          {TitleCode.ErrorApproveSdsRequestTitle, LocalizationStrings.ErrorApproveSdsRequestTitle},
          {TitleCode.ErrorRejectSdsRequestTitle, LocalizationStrings.ErrorRejectSdsRequestTitle},
        };
    }
}
