/*
 * Contract for certification PDFs: listing the storage details of a certificate's files by its id,
 * and fetching one PDF file by its own id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Models.Certifications;
using SafetyProduct.Models.DomainModels.CertificationManagement;

namespace SafetyProduct.Data.Remote.Services.CertificationManagement
{
    public interface ICertificationsPdfFilesService
    {
        Task<IResponseData<List<StorageDetailsModel>>> GetCertificationPdfFileList(int cetfificateId);
        Task<IResponseData<CertificationPdfFile>> GetPdfById(int pdfId);
    }
}
