/*
 * Empty class with no members or behavior of its own.
 */
namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class CertificationPdfFile
    {
    }
}
