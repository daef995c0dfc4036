/*
 * Settable user profile: id, name, email and connection type id. It also holds boolean switches
 * for modules such as incidents, SDS, audits, documents, certification management and e-learning,
 * and for role and report options.
 */
namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class UserRolesModel
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public int ConnectionTypeId { get; set; }

        public bool IsStructuralAssetsEnabled { get; set; }

        public bool IsSIFReportFlagEnabled { get; set; }

        public bool IsSecuritySocialConcernEnabled { get; set; }

        public bool IsIncidentEnabled { get; set; }

        public bool IsSDSEnabled { get; set; }

        public bool IsAuditModuleEnabled { get; set; }

        public bool IsDocumentModuleEnabled { get; set; }

        public bool IsCertificationManagementEnabled { get; set; }

        public bool IsCertificationAdminOrSuperVisorOrSafetyPro { get; set; }

        public bool IsElearningEnabled { get; set; }
    }
}
