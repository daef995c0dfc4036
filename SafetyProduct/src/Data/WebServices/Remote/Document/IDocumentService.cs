/*
 * Contract for documents: listing tags, paging documents with optional filters, and loading one
 * document's details.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Data.WebServices.Remote.Document
{
    public interface IDocumentService
    {
        Task<List<TagModel>> GetTagsAsync();
        /// <summary>
        /// desc is nullable but defaults to false, while tagIds and searchText default to null.
        /// </summary>
        Task<DocumentResponseModel> GetDocumentsAsync(int pageNumber, List<int> tagIds = null, bool? desc = false, string searchText = null);
        Task<DocumentDetailsModel> GetDocumentDetailAsync(int documentId);
    }
}
