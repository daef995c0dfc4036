/*
 * Certified employee as held in the remote models, with the image address in ImageURI and the
 * certifications nested as remote models. Unlike the domain model, it names the address ImageURI
 * rather than ProfilePictureUrl and has no base class.
 */
using System;
using System.Collections.Generic;

namespace SafetyProduct.Models.RemoteModels.CertificationManagement
{
    public class CertifiedEmployeeModelRmt
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public string CustomUserId { get; set; }

        public string Facility { get; set; }

        public int FacilityId { get; set; }

        public string ImageURI { get; set; }

        public int? ImageId { get; set; }

        public string JobTitle { get; set; }

        public DateTime? HireDate { get; set; }

        public int BusinessUnitId { get; set; }

        public int[] GroupIds { get; set; }

        public List<AssignCertificationModelRmt> Certifications { get; set; }
    }
}
