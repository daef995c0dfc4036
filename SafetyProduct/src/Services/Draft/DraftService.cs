/*
 * HTTP client for report drafts. It lists, fetches, deletes and saves drafts, and it downloads a
 * draft's audio as base64. SaveAsDraftAsync merges the answer dictionary with the shared
 * ReportData's current statement into one JSON body before posting it. Except for the audio
 * download, every result comes straight from the base class's GetAsync, PostAsync or DeleteAsync
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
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
        /// <summary>
        /// Relative path; a draft id is appended as a segment, so id 42 gives api/DraftsApi/42.
        /// </summary>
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
            // the draft holds what a submitted report holds (WebServices.EndSessionUploadAsync): no empty answers, lists as lists,
            // the photos, audio, materials, injured body parts and vehicles, and the report's facility, type and draft id
            var report = ReportData.SharedInstance;
            var data = report.CurrentStatementData;
            var draft = new Dictionary<string, object>();
            // A null dictionary counts as empty. The witness and tag keys carry JSON text, which
            // is parsed into tokens so it is sent as JSON rather than as quoted strings. Malformed
            // text makes JToken.Parse throw before any request, and the exception goes straight to
            // the caller because this method is not async.
            foreach (var answer in answers ?? new Dictionary<string, string>())
                if (!string.IsNullOrWhiteSpace(answer.Value))
                    draft[answer.Key] = answer.Key == StatementProperties.WitnessPass.StatementWitnesses || answer.Key == StatementProperties.CompanyTag.ObservationTags
                        ? JToken.Parse(answer.Value) : answer.Value;

            // ImageIds is always written, even when null; the audio id is written only when it is
            // positive.
            draft["ImageIds"] = data.ImageIds;
            if (data.AudioId > 0)
                draft[nameof(data.AudioId)] = data.AudioId;
            draft[StatementProperties.StatementMaterials] = data.MaterialsDataList;
            // Each selected area's ToString becomes a key mapped to true. A null selection sends
            // null, and two areas with the same text would make ToDictionary throw.
            draft["BodyParts"] = report.SelectedInjuryAreas?.ToDictionary(area => area.ToString(), area => true);
            // The projection is deferred and runs when the sequence is enumerated.
            draft["StatementMotorVehicles"] = data.VehicleDataList.Select(vehicle =>
            {
                // Each vehicle becomes its non-blank answers plus a TrailerImages entry of trailer
                // photo IDs, which replaces any answer stored under that key.
                var values = vehicle.Answers.Where(a => !string.IsNullOrWhiteSpace(a.Value)).ToDictionary(a => a.Key, a => (object)a.Value);
                values[StatementProperties.MotorVehicleStatementProperties.TrailerImages] = vehicle.TrailerPhotoURLs.Select(trailer => trailer.ID);
                return values;
            });
            WebServices.AddCommonValuesForUpdateIncident(draft);

            return PostAsync<object>(DraftsUrl, null, new JsonContent(draft));
        }

        public Task<IResponseData<object>> DeleteDrafrAsync(long draftId)
        {
            return DeleteAsync<object>($"{DraftsUrl}/{draftId}");
        }

        public async Task<IResponseData<AudioInfo>> GetDraftAuddioById(int audioId)
        {
            // The response is a raw file, not JSON, so this method uses the client directly and
            // reads the body itself; for example, audioId 42 requests
            // File/DownloadAudio?fileId=42.
            var url = $"File/DownloadAudio?fileId={audioId}";
            try
            {
                using (var response = await Client.GetAsync(url).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        return new ResponseData<AudioInfo>(response.StatusCode.ToDomainCode(), response.ReasonPhrase);

                    // The whole body is held in memory, and base64 makes it a third larger: 3 MB
                    // of audio becomes a 4 MB string.
                    var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    // AudioStorageURL is the absolute download address built from the client's
                    // base address. Type is "aac" only for an audio/aac content type and "m4a"
                    // otherwise, including when the header is missing.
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
                // Any failure, from the network call to building the address, is returned as an
                // Exception code with its message instead of being thrown.
                return new ResponseData<AudioInfo>(EResponseCode.Exception, e.Message);
            }
        }
    }
}
