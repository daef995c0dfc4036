/*
 * Base for CertifiedEmployeeModel holding the id, full name, custom user id and facility name.
 */
namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class BaseCertifyEmployeeModel
    {
        public int Id { get; set; }

        public string FullName { get; set; }

        public string CustomUserId { get; set; }

        public string Facility { get; set; }
    }
}
