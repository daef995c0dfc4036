using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Models;
using SafetyProduct.ViewModels;

namespace SafetyProduct.Services.Draft
{
    public class DraftService : BaseHttpService<FendenexClientLocator>, IDraftService
    {
        private const string DraftsUrl = "api/DraftsApi";

        public DraftService(FendenexClientLocator clientLocator) : base(clientLocator)
        {
        }

        public Task<IResponseData<List<ReportDraftViewModel>>> GetDraftsAsync()
        {
            return GetAsync<List<ReportDraftViewModel>>(DraftsUrl);
        }

        public Task<IResponseData<object>> GetDraftDataDetailsByIdNewAPI(long draftId)
        {
            return GetAsync<object>($"{DraftsUrl}/{draftId}");
        }

        public Task<IResponseData<object>> SaveAsDraftAsync(Dictionary<string, string> answers)
        {
            var draft = new Dictionary<string, object>();
            foreach (var answer in answers ?? new Dictionary<string, string>())
                draft[answer.Key] = answer.Value;

            draft[StatementProperties.Type] = (int)ReportData.SharedInstance.CurrentReportType;
            if (ReportData.SharedInstance.ReportDraftId != 0)
                draft[StatementProperties.ReportDraftId] = ReportData.SharedInstance.ReportDraftId;

            return PostAsync<object>(DraftsUrl, null, new JsonContent(draft));
        }

        public Task<IResponseData<object>> DeleteDrafrAsync(long draftId)
        {
            return DeleteAsync<object>($"{DraftsUrl}/{draftId}");
        }

        public async Task<IResponseData<AudioInfo>> GetDraftAuddioById(int audioId)
        {
            var url = $"File/DownloadAudio?fileId={audioId}";
            try
            {
                using (var response = await Client.GetAsync(url).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        return new ResponseData<AudioInfo>(response.StatusCode.ToDomainCode(), response.ReasonPhrase);

                    var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    return new ResponseData<AudioInfo>(new AudioInfo
                    {
                        Id = audioId,
                        AudioStorageURL = new Uri(Client.BaseAddress, url).ToString(),
                        ContentAsBase64 = Convert.ToBase64String(bytes),
                        Type = response.Content.Headers.ContentType?.MediaType == "audio/aac" ? "aac" : "m4a"
                    }, EResponseCode.Ok);
                }
            }
            catch (Exception e)
            {
                return new ResponseData<AudioInfo>(EResponseCode.Exception, e.Message);
            }
        }
    }
}
