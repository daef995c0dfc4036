/*
 * Filter selection for a credentials request, made of chosen credential, group and facility ids
 * plus a status id and a page number.
 */
using System.Collections.Generic;

namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class CredentialFilterSettings
    {
        public List<int> CredentialIds { get; set; }

        public List<int> EmployeeGroupIds { get; set; }

        public List<int> FacilityIds { get; set; }

        public int StatusId { get; set; }

        public int Page { get; set; }
    }
}
