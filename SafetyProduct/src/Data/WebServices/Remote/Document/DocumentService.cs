/*
 * Reads the document library from the server: the tag list, a page of documents filtered by tags
 * and search text in the user's language, and one document's details. No method here catches
 * exceptions, so anything the base calls throw reaches the caller. Each method returns only the
 * response's Data, or null when the response itself is null.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Data.WebServices.Remote.Document
{
    public class DocumentService : BaseHttpService<FendenexClientLocator>, IDocumentService
    {
        private readonly ISettingsManager _settingsManager;

        public DocumentService(FendenexClientLocator clientLocator, ISettingsManager settingsManager) : base(clientLocator)
        {
            _settingsManager = settingsManager;
        }

        public async Task<List<TagModel>> GetTagsAsync()
        {
            // GetTagsAsync is called with just the path, so the base class's defaults apply to any
            // other arguments.
            var response = await GetAsync<List<TagModel>>(HttpMethods.GetTags);

            return response?.Data;
        }

        public async Task<DocumentResponseModel> GetDocumentsAsync(int pageNumber, List<int> tagIds = null, bool? desc = false, string searchText = null)
        {
            // The language code is read from the settings manager on every call, so a language
            // change applies to the next request.
            var requestModel = new DocumentRequestModel(_settingsManager.UsersLanguageCode)
            {
                Page = pageNumber,
                IsSortByDesc = desc,
                SearchText = searchText,
                TagIds = tagIds,
            };

            var jsonModel = new JsonContent(requestModel);

            var resp = await PostAsync<DocumentResponseModel>(HttpMethods.GetDocuments, null, jsonModel);

            return resp?.Data;
        }

        public async Task<DocumentDetailsModel> GetDocumentDetailAsync(int documentId)
        {
            // The document id is appended to the details path as the id query value.
            var response = await GetAsync<DocumentDetailsModel>(HttpMethods.GetDocumentDetails + $"?id={documentId}");

            return response?.Data;
        }
    }
}
