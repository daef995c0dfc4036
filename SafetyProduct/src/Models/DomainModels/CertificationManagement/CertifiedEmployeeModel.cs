/*
 * Domain form of a certified employee that extends the shared base with profile details, facility
 * id, group ids and the assigned certifications.
 */
using System;
using System.Collections.Generic;

namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class CertifiedEmployeeModel : BaseCertifyEmployeeModel
    {
        public string Name { get; set; }

        public int FacilityId { get; set; }

        public int? ImageId { get; set; }

        public string ProfilePictureUrl { get; set; }

        public string JobTitle { get; set; }

        public DateTime? HireDate { get; set; }

        public int BusinessUnitId { get; set; }

        /// <summary>
        /// Group ids are an array here, while the database row stores them as one string.
        /// </summary>
        public int[] GroupIds { get; set; }

        public List<AssignCertificationModel> Certifications { get; set; }
    }
}
