/*
 * Persistent device settings for the signed-in user, the user's company, and feature flags,
 * including the sign-in token and its type. App resolves it as a singleton and reads IdToken to
 * choose the first page.
 */
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Models.DomainModels.CertificationManagement;

namespace SafetyProduct.Contracts.Data
{
    public interface ISettingsManager
    {
        string IdToken { get; set; }
        string TokenType { get; set; }
        long UsersId { get; set; }
        string UserName { get; set; }
        string UsersEmail { get; set; }
        /// <summary>
        /// Read-only. SettingsManager updates it whenever UsersEmail gets a non-empty value, so
        /// clearing UsersEmail leaves it in place.
        /// </summary>
        string LastLoggedInEmail { get; }
        int UsersLanguageCode { get; set; }
        int ConnectionTypeId { get; set; }
        UserRolesModel UserRoles { get; set; }
        CertifiedEmployeeModel MyCertifiedEmployeeModel { get; set; }
        string UsersCredentialsFilter { get; set; }
        string CompanyCountryIsoName { get; set; }
        string CompanyName { get; set; }
        string BusinessName { get; set; }
        int BusinessUnitId { get; set; }
        long UsersFacilityId { get; set; }
        string CustomLogoUrl { get; set; }
        bool IsStructuralAssetEnabled { get; set; }
        bool IsSIFReportFlagEnabled { get; set; }
        bool IsSecuritySocialConcernEnabled { get; set; }
        bool IssUserIDsEnabled { get; set; }
        bool IsContractorReportingEnabled { get; set; }
        bool IsMySubmittedReportsEnabled { get; set; }
        bool IsSummaryEnabled { get; set; }
    }
}
