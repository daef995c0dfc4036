/*
 * Domain form of a certificate, with its id and display name.
 */
namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class CertificateModel
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
