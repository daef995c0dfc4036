/*
 * Carries one certification assignment for a user as exchanged with the remote service: which
 * certification, its issue and expiry dates, status and e-learning flags, and attached files.
 * Files appear in two forms. Images and PDFs are listed as numeric id arrays, and also as resolved
 * lists, with PDFs as StorageDetailsModel entries and images as plain strings. Nullable dates,
 * counts and booleans let the payload leave a value unset.
 */
using System;
using System.Collections.Generic;
using SafetyProduct.Models.Certifications;

namespace SafetyProduct.Models.RemoteModels.CertificationManagement
{
    public class AssignCertificationModelRmt
    {
        public int Id { get; set; }
        
        public bool IsNonExpiring { get; set; }
        
        public string CredentialAttributes { get; set; }
        
        public int CertificationId { get; set; }
        
        public string CertificationName { get; set; }
        
        public int? MonthsUntilExpiration { get; set; }
        
        public int UserId { get; set; }
        
        public bool IsActive { get; set; }
        
        public DateTimeOffset? ExpirationDate { get; set; }
        
        public DateTimeOffset? CertifiedDate { get; set; }
        
        public DateTimeOffset? DueDate { get; set; }
        
        public int[] CertificationImageIds { get; set; }
        
        public int[] CertificationPdfIds { get; set; }
        
        public List<StorageDetailsModel> CertificationPdfList { get; set; }
        
        public List<string> CertificationImages { get; set; }
        
        public int? NoticeDaysUntilExpiration { get; set; }
        
        public string CertifiedBy { get; set; }
        
        public string CertNumber { get; set; }
        
        public string IssuedBy { get; set; }
        
        public int CertificationStatusId { get; set; }
        
        /// <summary>
        /// These three flags are nullable, so null ("not sent") stays distinct from false, unlike
        /// IsActive and ELearning.
        /// </summary>
        public bool? InProcess { get; set; }
        
        public bool? IsCourseLocked { get; set; }
        
        public bool? IsShowLaunchLink { get; set; }
        
        public bool ELearning { get; set; }
    }
}
