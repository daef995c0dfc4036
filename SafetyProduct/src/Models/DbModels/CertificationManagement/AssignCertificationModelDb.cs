/*
 * SQLite row for one certification assigned to an employee, keyed by Id. The image id array and
 * URL list cannot be stored as plain columns, so TextBlob from SQLite-Net Extensions serializes
 * each one into the paired string column named beside it. Dates are stored as nullable
 * DateTimeOffset values.
 */
using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions.Attributes;
using SafetyProduct.Models.DomainModels.CertificationManagement;

namespace SafetyProduct.Models.DbModels.CertificationManagement
{
    public class AssignCertificationModelDb
    {
        [PrimaryKey]
        public int Id { get; set; }

        public int EmployeeId { get; set; }

        public int CertificationId { get; set; }

        public string CertificationName { get; set; }

        public string CertNumber { get; set; }

        public string CertifiedBy { get; set; }

        public string IssuedBy { get; set; }

        public string CredentialAttributes { get; set; }

        /// <summary>
        /// Null means the date is unset, unlike the domain model, which uses non-nullable DateTime
        /// here.
        /// </summary>
        public DateTimeOffset? CertifiedDate { get; set; }

        public DateTimeOffset? ExpirationDate { get; set; }

        public DateTimeOffset? DueDate { get; set; }

        public int? NoticeDaysUntilExpiration { get; set; }

        /// <summary>
        /// The enum and the numeric CertificationStatusId below are two separate columns.
        /// </summary>
        public CertificationStatuses CertificationStatus { get; set; }

        public int CertificationStatusId { get; set; }

        public bool IsActive { get; set; }

        public bool IsNonExpiring { get; set; }

        public bool ELearning { get; set; }

        public bool? InProcess { get; set; }

        public bool? IsCourseLocked { get; set; }

        public bool? IsShowLaunchLink { get; set; }

        /// <summary>
        /// This array is written to and read from CertificationImageIdsBlobbed by the extension
        /// library's child-aware read and write calls.
        /// </summary>
        [TextBlob("CertificationImageIdsBlobbed")]
        public int[] CertificationImageIds { get; set; }

        public string CertificationImageIdsBlobbed { get; set; }

        [TextBlob("CertificationImageUrlsBlobbed")]
        public List<string> CertificationImageUrls { get; set; }

        public string CertificationImageUrlsBlobbed { get; set; }
    }
}
