/*
 * Carries the id lists chosen for filtering by credential, facility and employee group.
 */
using System.Collections.Generic;

namespace SafetyProduct.Models.Credentials
{
    public class CredentialFilterModel
    {
        public List<int> CredentialIds { get; set; }

        public List<int> FacilityIds { get; set; }

        public List<int> EmployeeGroupIds { get; set; }
    }
}
