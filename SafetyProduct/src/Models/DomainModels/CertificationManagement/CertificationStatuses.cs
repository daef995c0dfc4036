/*
 * Certification status values numbered from 1; AssignCertificationModel casts its status id to
 * this enum and sorts by the number.
 */
namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public enum CertificationStatuses
    {
        Active = 1,
        SoonExpired = 2,
        Archived = 3,
        Required = 4,
        Renewal = 5,
        Revoked = 6,
        Suspended = 7
    }
}
