/*
 * Groups the three filter sections shown together: credentials, facilities and employee groups.
 */
namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class CredentialsFilterFullModel
    {
        public CredentialFilterItem CredentialsFilter { get; set; }

        public CredentialFilterItem FacilityFilter { get; set; }

        public CredentialFilterItem EmployeeGroupsFilter { get; set; }
    }
}
