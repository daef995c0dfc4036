/*
 * Plain id and name pair for a certificate, with no storage attributes.
 */
namespace SafetyProduct.Models.RemoteModels.CertificationManagement
{
    public class CertificateModelRmt
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
