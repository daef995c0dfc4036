/*
 * Domain form of a certification assigned to a user, used for display. The status comes from the
 * nullable CertificationStatusId cast to the enum. The expiry text, button text and validity
 * period are computed from the stored fields on each read. The two commands are set from outside.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SafetyProduct.Models.Certifications;
using SafetyProduct.Resources;

namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class AssignCertificationModel
    {
        public int Id { get; set; }

        public int UserId { get; set; }

        public int CertificationId { get; set; }

        public string CertificationName { get; set; }

        public string CertNumber { get; set; }

        public string CertifiedBy { get; set; }

        public string IssuedBy { get; set; }

        public string CredentialAttributes { get; set; }

        public DateTime CertifiedDate { get; set; }

        public DateTime ExpirationDate { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        public int? NoticeDaysUntilExpiration { get; set; }

        public int? CertificationStatusId { get; set; }

        public bool IsActive { get; set; }

        public bool IsNonExpiring { get; set; }

        public bool ELearning { get; set; }

        public bool? InProcess { get; set; }

        public bool? IsCourseLocked { get; set; }

        public bool? IsShowLaunchLink { get; set; }

        public int[] CertificationImageIds { get; set; }

        public int[] CertificationPdfIds { get; set; }

        public List<string> CertificationImageUrls { get; set; }

        public List<StorageDetailsModel> PdfCertificates { get; set; }

        public bool IsElearningModuleEnabled { get; set; }

        public bool IsUsersOwnProfileElearning { get; set; }

        public ICommand GoToELearningCommand { get; set; }

        public ICommand ShowInfoCommand { get; set; }

        /// <summary>
        /// A null id becomes 0, which matches no named status; an id of 2 gives SoonExpired.
        /// </summary>
        public CertificationStatuses CertificationStatus => (CertificationStatuses)CertificationStatusId.GetValueOrDefault();

        public CertificationStatuses DynamicCertificationStatus => CertificationStatus;

        /// <summary>
        /// The enum name as text, such as SoonExpired; an unnamed value such as 0 prints as its
        /// digits.
        /// </summary>
        public string ExpiryStatusFormatted => DynamicCertificationStatus.ToString();

        /// <summary>
        /// Only an InProcess value of true gives Continue; false and null give the start text.
        /// </summary>
        public string ElearningButtonText => InProcess == true ? LocalizationStrings.Continue : LocalizationStrings.StartUpperCase;

        /// <summary>
        /// Empty for non-expiring entries or an unset expiration date; otherwise both dates in
        /// short date format, joined by a dash.
        /// </summary>
        public string ValidityPeriod => IsNonExpiring || ExpirationDate == default(DateTime) ? string.Empty : $"{CertifiedDate:d} - {ExpirationDate:d}";

        /// <summary>
        /// Sorting by this puts Active (1) first and Suspended (7) last, with a null status, as 0,
        /// ahead of all of them.
        /// </summary>
        public int GetCertificationOrder() => (int)CertificationStatus;
    }
}
