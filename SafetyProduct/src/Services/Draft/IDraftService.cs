/*
 * Contract for draft operations: listing drafts, loading one by id, fetching a draft's audio by
 * audio id, saving the current answers as a draft and deleting a draft, each returning an
 * IResponseData result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Models;
using SafetyProduct.ViewModels;

namespace SafetyProduct.Services.Draft
{
    public interface IDraftService
    {
        Task<IResponseData<List<ReportDraftViewModel>>> GetDraftsAsync();
        Task<IResponseData<object>> GetDraftDataDetailsByIdNewAPI(long draftId);
        Task<IResponseData<AudioInfo>> GetDraftAuddioById(int audioId);
        Task<IResponseData<object>> SaveAsDraftAsync(Dictionary<string, string> answers);
        Task<IResponseData<object>> DeleteDrafrAsync(long draftId);
    }
}
