/*
 * Reads credential PDF data from the web service through the inherited GetAsync on the
 * locator-supplied HttpClient. One call lists the storage entries for a credential, and the other
 * fetches a single PDF by its id. Both catch every exception. Because resp is assigned only after
 * the awaited call completes, a thrown call returns null, while any completed response, successful
 * or not, is returned unchanged.
 */
using FFImageLoading;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Legacy.Data;
using SafetyProduct.Models.Certifications;
using SafetyProduct.Models.DbModels.CertificationManagement;
using SafetyProduct.Models.DomainModels.CertificationManagement;
using SafetyProduct.Models.RemoteModels.CertificationManagement;
using SafetyProduct.Utilities;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyProduct.Data.Remote.Services.CertificationManagement
{
    public class CertificationsPdfFilesService : BaseHttpService<FendenexClientLocator>, ICertificationsPdfFilesService
    {
        public CertificationsPdfFilesService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        public async Task<IResponseData<List<StorageDetailsModel>>> GetCertificationPdfFileList(int cetfificateId)
        {
            IResponseData<List<StorageDetailsModel>> resp = null;
            try
            {
                // The credential id is passed as the id query parameter of the doc file listing.
                resp = await GetAsync<List<StorageDetailsModel>>(
                    string.Format("getCredentialFiles/doc?id={0}", cetfificateId));
                return resp;
            }
            catch (Exception e)
            {
                return resp;
            }
        }

        public async Task<IResponseData<CertificationPdfFile>> GetPdfById(int pdfId)
        {
            IResponseData<CertificationPdfFile> resp = null;
            try
            {
               // Here the id is a path segment rather than a query parameter.
               resp = await GetAsync<CertificationPdfFile>($"downloadCertificationPdfStream/{pdfId}");
            }
            catch (Exception e)
            {
            }
            return resp;
        }
    }
}
