/*
 * Static gateway between the app and its backend web API. It builds two authenticated HttpClients,
 * one rooted at "api/mobile/" and one at "api/". It fetches reference lists and caches them in
 * local DataAccess tables, falling back to the cache when offline or when a request fails. It
 * saves and submits audit forms and images. Media uploads and deletes for incident reports go
 * through a background queue: UploadMedia and DeleteMedia build QueueObjects, Enqueue starts
 * ExecuteQueue when none is running, and EndSessionUploadAsync waits for that queue, stops it,
 * posts the incident and drains what is left. The token fields, both clients, the queue, RunQueue
 * and the ReportData singleton are shared by all of these paths.
 */
using Acr.UserDialogs;
using FFImageLoading;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Media.Abstractions;
using Prism.Ioc;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.Remote.Services.Audit;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.WebServices.Remote.Services.SyncDataService;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Enums;
using SafetyProduct.Helpers.Extentions;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Enums;
using SafetyProduct.Legacy.Data.Model;
using SafetyProduct.Legacy.Data.Models;
using SafetyProduct.Legacy.Data.WebServices;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Models;
using SafetyProduct.Models.DomainModels.Observations;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.Views.UserSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyProduct.Data.WebServices
{
    public static class WebServices
    {
        /// <summary>
        /// Resolved in the static constructor and used only by GetAssetsAsync to pull assets into
        /// the local database before they are read back.
        /// </summary>
        private readonly static ISyncDataService _syncDataService;
        /// <summary>
        /// Every audio upload gets this same queue key, so Enqueue drops any audio upload still
        /// pending when a newer one is queued; at most one audio upload waits in the queue.
        /// </summary>
        private static string _audioUploadKey = "AudioUpload";
        /// <summary>
        /// These three services are resolved from the App container when the type initializes, so
        /// App.Current must already be the App with a built Container before any member of this
        /// class is touched.
        /// </summary>
        private static ISettingsManager _settings = (App.Current as App).Container.Resolve<ISettingsManager>();
        private static ICurrentUserState _currentUserState = (App.Current as App).Container.Resolve<ICurrentUserState>();
        private static readonly IAuditService _auditService = (App.Current as App).Container.Resolve<IAuditService>();
        /// <summary>
        /// TokenType and TokenString are joined as "TokenType TokenString" into the Authorization
        /// header only when a client is built; changing them later has no effect until the clients
        /// are cleared and rebuilt.
        /// </summary>
        public static string TokenString;
        public static string TokenType;
        /// <summary>
        /// Task of the running ExecuteQueue loop, or null when none runs; Enqueue starts a loop
        /// only while this is null and ExecuteQueue sets it back to null when it exits.
        /// </summary>
        private static Task _activeService;
        /// <summary>
        /// Pending queued requests in arrival order; index 0 is always the item being worked on,
        /// and TryDequeue and Enqueue take a lock on this list.
        /// </summary>
        private static List<QueueObject> _serviceQueue = new List<QueueObject>();
        /// <summary>
        /// 200-second timeout applied to both clients, so a stalled upload holds the queue loop for
        /// up to that long before the exception path counts an attempt.
        /// </summary>
        private static TimeSpan _defaultClientTimeout = TimeSpan.FromSeconds(200);

        /// <summary>
        /// ExecuteQueue sets this to true on start and checks it before each item;
        /// EndSessionUploadAsync and SaveIncident set it to false so the loop stops after its
        /// current request.
        /// </summary>
        public static bool RunQueue;

        /// <summary>
        /// Every network method here checks this first; offline paths either fall back to cached
        /// data or show the no-internet alert.
        /// </summary>
        public static bool HasNetworkConnection()
        {
            using (var network = CrossConnectivity.Current)
            {
                return network.IsConnected;
            }
        }

        /// <summary>
        /// _client is the "api/mobile/" client used by the report queue and incident upload;
        /// _newClient is the "api/" client used by the audit and list calls.
        /// </summary>
        private static HttpClient _client;
        private static HttpClient _newClient;

        /// <summary>
        /// Built lazily on first read; assigning null makes the next read rebuild it with the
        /// current token fields.
        /// </summary>
        public static HttpClient Client
        {
            get
            {
                if (_client == null)
                {
                    GetClient();
                }
                return _client;
            }
            set
            {
                _client = value;
            }
        }

        /// <summary>
        /// Lazily built like Client, but reads as null while either token field is blank, so calls
        /// such as NewClient.GetAsync throw before login; GetListData and GetData catch that and
        /// return null or default.
        /// </summary>
        public static HttpClient NewClient
        {
            get
            {
                if (_newClient == null)
                {
                    GetNewClient();
                }
                return _newClient;
            }
            set
            {
                _newClient = value;
            }
        }

        /// <summary>
        /// Runs once before first use of the class, after the static field initializers have
        /// resolved the other services.
        /// </summary>
        static WebServices()
        {
            _syncDataService = (App.Current as App).Container.Resolve<ISyncDataService>();
        }

        /// <summary>
        /// Clearing the clients along with the tokens forces the next read to rebuild them; after
        /// this, Client builds with an empty-token header while NewClient stays null until both
        /// token fields are set again.
        /// </summary>
        public static void ClearCurrentUserData()
        {
            TokenString = null;
            TokenType = null;
            Client = null; 
            NewClient = null;
        }
        /// <summary>
        /// Substitutes "api/mobile/" into the {0} slot of the configured base-URL format, sets the
        /// token header and timeout, and adds version, platform and userLanguageCode tokens to the
        /// User-Agent.
        /// </summary>
        internal static HttpClient GetClient()
        {
            _client = new HttpClient();
            _client.DefaultRequestHeaders.Add("Authorization", TokenType + " " + TokenString);
            _client.BaseAddress = new Uri(String.Format(App.AppConfig.WebServiceBaseUrl, "api/mobile/"));
            _client.Timeout = _defaultClientTimeout;
            var productValue = new ProductInfoHeaderValue("version", AppInfo.VersionString);
            _client.DefaultRequestHeaders.UserAgent.Add(productValue);
            var platformProductValue = new ProductInfoHeaderValue("platform", Device.RuntimePlatform);
            _client.DefaultRequestHeaders.UserAgent.Add(platformProductValue);
            var languageProductValue = new ProductInfoHeaderValue("userLanguageCode", _settings?.UsersLanguageCode.ToString());
            // _client is already assigned above, so the Client getter returns this same instance
            // rather than building another.
            Client.DefaultRequestHeaders.UserAgent.Add(languageProductValue);
            return _client;
        }

        /// <summary>
        /// Same headers and timeout as GetClient but rooted at "api/"; without both token parts it
        /// stores and returns null instead of a client.
        /// </summary>
        private static HttpClient GetNewClient()
        {
            if (string.IsNullOrWhiteSpace(TokenType) || string.IsNullOrWhiteSpace(TokenString))
            {
                _newClient = null;
                return null;
            }

            _newClient = new HttpClient();
            _newClient.DefaultRequestHeaders.Add("Authorization", TokenType + " " + TokenString);
            _newClient.BaseAddress = new Uri(String.Format(App.AppConfig.WebServiceBaseUrl, "api/"));
            _newClient.Timeout = _defaultClientTimeout;
            var productValue = new ProductInfoHeaderValue("version", AppInfo.VersionString);
            _newClient.DefaultRequestHeaders.UserAgent.Add(productValue);
            var platformProductValue = new ProductInfoHeaderValue("platform", Device.RuntimePlatform);
            _newClient.DefaultRequestHeaders.UserAgent.Add(platformProductValue);
            var languageProductValue = new ProductInfoHeaderValue("userLanguageCode", _settings?.UsersLanguageCode.ToString());
            _newClient.DefaultRequestHeaders.UserAgent.Add(languageProductValue);
            return _newClient;

        }

        /// <summary>
        /// Hides any loading overlay first so the alert is visible, then awaits the user's OK.
        /// </summary>
        private static async Task ShowErrorMessage(string title, string message = "")
        {
            UserDialogs.Instance.HideLoading();
            await UserDialogs.Instance.AlertAsync(message, title, LocalizationStrings.OK);
        }

        /// <summary>
        /// Posts the alert to the main thread and returns at once, so callers continue without
        /// waiting for the user to dismiss it.
        /// </summary>
        private static async Task ShowNoNetworkErrorAsync()
        {
            Device.BeginInvokeOnMainThread(async () => await ShowErrorMessage(LocalizationStrings.NoInternet, LocalizationStrings.NoNetworkCheckConnectionWarning));
        }

        /// <summary>
        /// A non-null server list replaces the whole local table, even when it is empty; null
        /// (offline, non-success or exception in GetListData) returns the cached rows instead.
        /// </summary>
        public static async Task<List<IncidentUnitModel>> GetIncidentUnitsAsync()
        {
            List<IncidentUnitModel> incidentUnits = await GetListData<IncidentUnitModel>("hazmatunitapi");
            if (incidentUnits != null)
            {
                DataAccess.Instance.DeleteTable<IncidentUnitModel>();
                DataAccess.Instance.InsertItems(incidentUnits);
            }
            else
            {
                incidentUnits = DataAccess.Instance.GetItems<IncidentUnitModel>();
            }
            return incidentUnits;
        }

        #region Audit Form

        /// <summary>
        /// Shared body of save and submit; isComplete decides whether the instance is marked
        /// complete with a completion time. A new instance is created with POST and an existing one
        /// updated with PUT, and a newly created instance has its local copy re-keyed to the server
        /// id.
        /// </summary>
        private static async Task<ResponseObject> SaveOrSubmitAuditFormAsync(AuditForm auditForm, List<AuditQuestion> questions, List<AuditFailResult> failResults, List<ScoreItemFullModel> scores, bool isComplete)
        {
            JsonContent content = null;
            // Offline: shows the alert and returns GatewayTimeout without changing the form.
            if (!HasNetworkConnection())
            {
                await ShowNoNetworkErrorAsync();
                return new ResponseObject()
                {
                    ResponseCode = System.Net.HttpStatusCode.GatewayTimeout,
                    Error = LocalizationStrings.NoInternet
                };
            }

            try
            {
                // The original id is kept because a temporary id is zeroed below, and the local
                // draft stored under that id must still be deleted after the server assigns a real
                // one.
                var realId = auditForm.InstanceID;
                // Zeroing a temporary id makes the request below a POST that creates the instance
                // instead of a PUT against an id the server never issued.
                if (auditForm.IsTempInstanceID)
                {
                    auditForm.InstanceID = 0;
                }
                var instanceQuestions = new List<AuditInstanceQuestion>();
                foreach (var question in questions)
                {
                    // A question is sent when it has an answer or is not a CHOOSING type;
                    // unanswered choice questions are left out of the payload.
                    if (question.AuditAnswer != default || question.AnswerType != SafetyProduct.Legacy.Data.Enums.FormatTypes.CHOOSING)
                    {
                        // Fail result and score are matched by question ID, the first match wins,
                        // and a null list or no match passes null to AuditInstanceQuestion.Create.
                        var failResult = failResults?.FirstOrDefault(t => t?.QuestionID == question.ID);
                        var score = scores?.FirstOrDefault(t => t?.QuestionID == question.ID);
                        instanceQuestions.Add(AuditInstanceQuestion.Create(question, failResult, score));
                        // Free the memory since those images won't be used
                        question.ImageTasks?.ForEach(q => q.Image = null);
                    }
                }

                // Both payloads carry the same values; they differ only in field order and in the
                // casing of the FacilityLocationId/FacilityLocationID property name.
                if (auditForm.AuditFormType == EAuditFormTypes.Standard)
                {
                    // The InstanceID expression sends the id unchanged, including 0 for a new
                    // instance; CompletedDate is the device's local time at send when completing,
                    // otherwise null.
                    content = new JsonContent(new
                    {
                        InstanceID = auditForm.InstanceID != default(long) ? (long?)auditForm.InstanceID : 0,
                        ActiveFormId = auditForm.ActiveFormId,
                        UserID = auditForm.UserID,
                        GPS = auditForm.GPS,
                        IsComplete = isComplete,
                        CompletedDate = isComplete ? (DateTime?)DateTime.Now : null,
                        Notes = auditForm.Notes,
                        FacilityID = auditForm.FacilityID,
                        ImageIDs = auditForm.ImageIDs ?? new List<long>(),
                        CreatedDate = auditForm.CreatedDate,
                        Questions = instanceQuestions,
                        TrackingID = auditForm.TrackingID,
                        Location = auditForm.Location,
                        FacilityLocationId = auditForm.FacilityLocationID,
                        FacilitiesLocationId = auditForm.FacilitiesLocationId,
                        AssetId = auditForm.AssetId
                    });
                }
                else
                {
                    content = new JsonContent(new
                    {
                        InstanceID = auditForm.InstanceID != default(long) ? (long?)auditForm.InstanceID : 0,
                        ActiveFormId = auditForm.ActiveFormId,
                        UserID = auditForm.UserID,
                        GPS = auditForm.GPS,
                        AssetId = auditForm.AssetId,
                        IsComplete = isComplete,
                        CompletedDate = isComplete ? (DateTime?)DateTime.Now : null,
                        Notes = auditForm.Notes,
                        ImageIDs = auditForm.ImageIDs ?? new List<long>(),
                        CreatedDate = auditForm.CreatedDate,
                        Questions = instanceQuestions,
                        TrackingID = auditForm.TrackingID,
                        FacilityLocationID = auditForm.FacilityLocationID,
                        Location = auditForm.Location,
                        FacilityID = auditForm.FacilityID,
                        FacilitiesLocationId = auditForm.FacilitiesLocationId
                    });
                }


                var urlString = "auditinstance";
                HttpResponseMessage respMessage;
                // The same "auditinstance" resource is used for both verbs; an id of 0 (new or
                // formerly temporary) creates, anything else updates.
                if (auditForm.InstanceID == 0)
                {
                    respMessage = await NewClient.PostAsync(urlString, content).ConfigureAwait(false);
                }
                else
                {
                    respMessage = await NewClient.PutAsync(urlString, content).ConfigureAwait(false);
                }

                // The error body is read as JsonResultObject and its title, code and message are
                // copied out; ResponseCode is not assigned here, and a non-JSON body throws into
                // the catch below.
                if (!respMessage.IsSuccessStatusCode)
                {
                    var resultString = await respMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var resultJsonObj = JsonConvert.DeserializeObject<JsonResultObject>(resultString);
                    return new ResponseObject()
                    {
                        Error = resultJsonObj?.Data?.ErrorTitle,
                        ExceptionCode = resultJsonObj?.Data?.ErrorCode,
                        ErrorTitle = resultJsonObj?.Data?.ErrorTitle,
                        ErrorMessage = resultJsonObj?.Data?.ErrorMessage
                    };
                }
                var updatedResult = await respMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                // The server's body is parsed as a plain integer id, and only a successful parse
                // on a create triggers re-keying; for example, body "1234" for a posted form with
                // InstanceID 0 stores the form as 1234 and deletes the draft held under realId.
                if (int.TryParse(updatedResult, out var newInstanceId) && auditForm.InstanceID == 0)
                {
                    // Copies each fail result onto the matching question of auditForm.Questions
                    // (not the questions parameter) so the re-stored form keeps problem,
                    // resolution, assignment and photo data; photo ids of 0 are stripped.
                    if (failResults.Any())
                    {
                        foreach (var failResult in failResults)
                        {
                            var question = auditForm.Questions.FirstOrDefault(q => q.ID == failResult.QuestionID);
                            if (question != null)
                            {
                                question.Problem = failResult?.Problem;
                                question.IsResolved = failResult?.IsResolved ?? false;
                                question.Resolution = failResult?.Resolution;
                                question.ResolvedBy = failResult?.AssignedTo;
                                question.ResolvedByID = failResult?.ResolvedByID ?? 0;
                                question.CompletedDate = failResult.DueDate;
                                question.DueDate = failResult.DueDate;
                                question.AssignedToID = failResult?.AssignedToID;
                                question.ImageIDs = failResult?.PhotoIDs ?? new List<long>();
                                question.ResolvedByContractorID = failResult?.ResolvedByContractorID ?? 0;
                                question.AssignedToContractorID = failResult?.AssignedToContractorID ?? 0;
                                question.ImageIDs?.RemoveAll(i => i == 0);
                            }
                        }
                    }

                    // The delete runs with realId before InstanceID is overwritten; then the save
                    // state is cleared and the form is stored under the new id with its temporary
                    // flag off.
                    AuditFormRepository.SharedInstance.DeleteSavedAudition(
                        new AuditForm { InstanceID = realId });

                    AuditFormRepository.SharedInstance.ClearSavedAuditionSaveState();
                    auditForm.InstanceID = newInstanceId;
                    auditForm.IsTempInstanceID = false;
                    AuditFormRepository.SharedInstance.StoreSavedForms(auditForm);
                }
                else if (respMessage.StatusCode == HttpStatusCode.OK)
                {
                    return new ResponseObject()
                    {
                        ResponseCode = System.Net.HttpStatusCode.OK,
                        Error = string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                // Any exception, including timeouts and JSON errors, becomes a generic error
                // carrying the exception message; no dialog is shown here, unlike the offline
                // path.
                return new ResponseObject()
                {
                    Error = LocalizationStrings.SomethingWentWrong,
                    ErrorMessage = ex.Message
                };
            }

            return new ResponseObject()
            {
                ResponseCode = System.Net.HttpStatusCode.OK,
                Error = string.Empty
            };
        }

        /// <summary>
        /// Saves without completing, so the local draft stays in AuditFormRepository.
        /// </summary>
        public static async Task<ResponseObject> SaveAuditFormAsync(AuditForm auditForm, List<AuditQuestion> questions, List<AuditFailResult> failResults, List<ScoreItemFullModel> scores)
        {
            return await SaveOrSubmitAuditFormAsync(auditForm, questions, failResults, scores, false);
        }

        /// <summary>
        /// After a successful submit the local saved copy is deleted; for a new form, auditForm by
        /// now carries the server id it was re-stored under, so that copy is the one removed.
        /// </summary>
        public static async Task<ResponseObject> SubmitAuditFormAsync(AuditForm auditForm, List<AuditQuestion> questions, List<AuditFailResult> failResults, List<ScoreItemFullModel> scores)
        {
            var response = await SaveOrSubmitAuditFormAsync(auditForm, questions, failResults, scores, true);
            if (response.ResponseCode == System.Net.HttpStatusCode.OK)
            {
                AuditFormRepository.SharedInstance.DeleteSavedAudition(auditForm);
            }
            return response;
        }

        /// <summary>
        /// Null or empty ids give an empty list without a network call, while offline gives null.
        /// Each image is saved to a local file and recorded both in DataAccess and
        /// AuditImagesRepository.
        /// </summary>
        public static async Task<List<PhotoData>> GetAuditImagesAsync(List<long> imageIDs)
        {
            if (imageIDs is null || imageIDs?.Count() == 0)
            {
                return new List<PhotoData>();
            }
            if (!HasNetworkConnection())
            {
                await ShowNoNetworkErrorAsync();
                return null;
            }

            try
            {
                // Builds the query from the ids and trims the trailing "&"; ids [7, 9] become
                // "?ids=7&ids=9", requested as "auditimage/?ids=7&ids=9".
                var stringBuilder = new StringBuilder();
                stringBuilder.Append("?");
                foreach (var imageID in imageIDs)
                {
                    stringBuilder.Append(string.Format("ids={0}&", imageID));
                }
                string idsString = stringBuilder.ToString();
                idsString = idsString.Remove(idsString.Length - 1);
                // A null result from GetListData makes the foreach below throw, which the catch
                // turns into an alert and an empty list.
                var response = await GetListData<AuditImageResponse>("auditimage/" + idsString);
                var photoDatas = new List<PhotoData>();
                foreach (var imageResponse in response)
                {
                    if (imageResponse != null)
                    {
                        // A MIME-style type is reduced to its subtype before naming the file; key
                        // "abc" with type "image/PNG" gives "abc.png".
                        if (imageResponse.FileType.Contains("/"))
                        {
                            imageResponse.FileType = imageResponse.FileType.Replace("image/", "");
                        }
                        var fileName = imageResponse.FileStorageKey + "." + imageResponse.FileType.ToLowerInvariant();
                        var localFilePath = DependencyService.Get<IFileHandler>()
                            .SavePhotoFile(imageResponse.Content, fileName);
                        var photo = new PhotoData() { ID = imageResponse.ID, ImageDescription = imageResponse.Description, ImageURI = localFilePath };
                        DataAccess.Instance.SaveItem(photo);
                        photoDatas.Add(photo);
                    }
                }

                // The repository is updated in one batch and only when at least one photo was
                // saved.
                if (photoDatas.Count() > 0)
                {
                    AuditImagesRepository.SharedInstance.StorePhotoData(photoDatas.ToArray());
                }

                return photoDatas;
            }
            catch (Exception ex)
            {
                await ShowErrorMessage(LocalizationStrings.SomethingWentWrong, ex.Message);
            }
            return new List<PhotoData>();
        }

        /// <summary>
        /// Returns the server id of the uploaded image, or 0 when offline, on a non-success status
        /// or on any error. Without a base64 argument the bytes are read from the photo's local
        /// ImageURI; FileType is always sent as "image/png".
        /// </summary>
        public static async Task<long> UploadAuditImageAsync(PhotoData photo, string base64Content = "")
        {
            if (!HasNetworkConnection())
            {
                await ShowNoNetworkErrorAsync();
                return 0;
            }

            try
            {
                if (string.IsNullOrEmpty(base64Content))
                {
                    var imageData = DependencyService.Get<IFileHandler>().GetBytesOfFile(photo.ImageURI);
                    base64Content = Convert.ToBase64String(imageData);
                }

                var resourceContent = new
                {
                    FileType = "image/png",
                    Description = photo.ImageDescription,
                    Content = base64Content,
                };
                var response = await NewClient.PostAsync("auditimage", new JsonContent(resourceContent)).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    using (var responseStringContent = response.Content)
                    {
                        var answer = JsonConvert.DeserializeObject<AuditImageResponse>(await responseStringContent.ReadAsStringAsync());
                        // A server-reported error is thrown so the catch shows it in an alert and
                        // the method returns 0.
                        if (!string.IsNullOrEmpty(answer.Error))
                        {
                            throw new Exception(answer.Error);
                        }
                        photo.ID = answer.ID;
                        // Fail-question photos keep the server id as RemoteId (cast to int) and
                        // are saved directly; any other photo is handed to AuditImagesRepository.
                        if(photo is AuditQuestionFailPhotoData audit)
                        {
                            audit.RemoteId = (int)answer.ID;
                            DataAccess.Instance.SaveItem(audit);
                        }
                        else
                        {
                            AuditImagesRepository.SharedInstance.StorePhotoData(photo);
                        }
                        return answer.ID;
                    }
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessage(LocalizationStrings.SomethingWentWrong, ex.Message);

            }
            return 0;
        }

        /// <summary>
        /// Online, the server list is returned as is and replaces the cache only when non-empty; a
        /// failed online fetch returns null without consulting the cache. Offline, cached tags are
        /// returned sorted by Name.
        /// </summary>
        public static async Task<List<TagsModel>> GetCompanyObservationTagsAsync()
        {
            List<TagsModel> incidentTags = null; 
            if (HasNetworkConnection())
            {
                incidentTags = await GetListData<TagsModel>("ObservationTagsApi");
                if (incidentTags != null && incidentTags.Count > 0)
                {
                    DataAccess.Instance.DeleteTable<TagsModelDb>();
                    DataAccess.Instance.InsertItems(TagsModelDb.ToDatabaseModel(incidentTags));
                }
            }
            else
            {
                incidentTags = TagsModelDb.ToDomainModel(DataAccess.Instance.GetItems<TagsModelDb>()?.OrderBy(i => i.Name)?.ToList());
            }
            return incidentTags;
        }

        /// <summary>
        /// GETs through NewClient and deserializes a JSON array; returns null when offline (after
        /// the alert), on a non-success status or on any exception, so callers must tell null apart
        /// from an empty list.
        /// </summary>
        private static async Task<List<T>> GetListData<T>(string apiResource)
        {
            if (!HasNetworkConnection())
            {
                await ShowNoNetworkErrorAsync();
                return null;
            }
            try
            {
                var httpResponseMessage = await NewClient.GetAsync(apiResource).ConfigureAwait(false);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    using (var responseStringContent = httpResponseMessage.Content)
                    {
                        var resultString = await responseStringContent.ReadAsStringAsync().ConfigureAwait(false);
                        var resultData = JsonConvert.DeserializeObject<List<T>>(resultString);

                        return resultData;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Single-object form of GetListData with the same failure cases, each returning
        /// default(T).
        /// </summary>
        private static async Task<T> GetData<T>(string apiResource)
        {
            if (!HasNetworkConnection())
            {
                await ShowNoNetworkErrorAsync();
                return default(T);
            }
            try
            {
                var httpResponseMessage = await NewClient.GetAsync(apiResource).ConfigureAwait(false);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    using (var responseStringContent = httpResponseMessage.Content)
                    {
                        var resultString = await responseStringContent.ReadAsStringAsync().ConfigureAwait(false);
                        var resultData = JsonConvert.DeserializeObject<T>(resultString);

                        return resultData;
                    }
                }
                return default(T);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Offline returns cached facilities sorted by FacilityName without an alert. Online, a
        /// non-null server list replaces the table and is returned in server order, while null
        /// falls back to the sorted cache; exceptions are swallowed and the current value of
        /// facilities is returned.
        /// </summary>
        public async static Task<List<FacilityResponse>> GetFacilitiesAsync()
        {
            var facilities = new List<FacilityResponse>();
            try
            {
                if (!HasNetworkConnection())
                {
                    return DataAccess.Instance?.GetItems<FacilityResponse>()?.OrderBy(f => f.FacilityName)?.ToList();
                }
                facilities = await GetListData<FacilityResponse>("MobileFacility/GetFacilityList");
                if (facilities != null)
                {
                    DataAccess.Instance.DeleteTable<FacilityResponse>();
                    DataAccess.Instance.InsertItems(facilities);
                }
                else
                {
                    facilities = DataAccess.Instance.GetItems<FacilityResponse>()?.OrderBy(f => f.FacilityName)?.ToList();
                }
            }
            catch (Exception)
            {
            }

            return facilities;
        }

        /// <summary>
        /// Same cache pattern as GetFacilitiesAsync, but the final return sorts by Name on every
        /// path, including a fresh server list.
        /// </summary>
        public async static Task<List<LocationResponse>> GetLocations()
        {
            var locations = new List<LocationResponse>();
            try
            {
                if (!HasNetworkConnection())
                {
                    return DataAccess.Instance?.GetItems<LocationResponse>()?.OrderBy(l => l.Name)?.ToList();
                }

                locations = await GetListData<LocationResponse>("mobilelocation");
                if (locations != null)
                {
                    DataAccess.Instance.DeleteTable<LocationResponse>();
                    DataAccess.Instance.InsertItems(locations);
                }
                else
                {
                    locations = DataAccess.Instance.GetItems<LocationResponse>();
                }

            }
            catch (Exception)
            {
            }

            return locations?.OrderBy(l => l.Name)?.ToList();
        }

        /// <summary>
        /// Syncing is delegated to ISyncDataService when online, and the result always comes from
        /// the local table, so offline callers get the last synced assets.
        /// </summary>
        public async static Task<List<AssetModelRmt>> GetAssetsAsync()
        {
            if(HasNetworkConnection())
            {
                await _syncDataService.SyncAssetsAsync();
            }
            var assetsFromDb = DataAccess.Instance.GetItems<AssetModelRmt>();
            return assetsFromDb;
        }

        /// <summary>
        /// A non-null server list replaces the table; the result is always read back from the local
        /// table sorted by Name, online or not.
        /// </summary>
        public async static Task<List<ContractorResponse>> GetContractors()
        {
            if (HasNetworkConnection())
            {
                var response = await GetListData<ContractorResponse>(HttpMethods.GetContractors);
                if (response != null)
                {
                    DataAccess.Instance.DeleteTable<ContractorResponse>();
                    DataAccess.Instance.InsertItems(response);
                }
            }

            return DataAccess.Instance.GetItems<ContractorResponse>()?.OrderBy(c => c.Name)?.ToList();
        }

        #endregion

        #region Report Form Related Methods

        /// <summary>
        /// Queues pending images and audio and waits for the queue to finish, then stops it. It
        /// then assembles sessionData from the form values and ReportData and posts it to urlString
        /// through Client. On success it stores the returned ids, drains any queued requests left
        /// over and resets the shared report state.
        /// </summary>
        public static async Task<ResponseObject> EndSessionUploadAsync(Dictionary<string, string> sessionValues, Dictionary<string, string> injuryValues, string urlString = "UpdateIncident?")
        {
            foreach (var image in ReportData.SharedInstance.CurrentStatementData.UnuploadedImageData)
            {
                // Each pending image is queued and its local file deleted right away; UploadMedia
                // has already read the bytes into the request body, so the queued request does not
                // need the file.
                UploadMedia(MediaTypeEnumeration.Photo, image.ImageURI, image.Index, image, image.ImageDescription);

                DependencyService.Get<IFileHandler>().DeleteFile(image.ImageURI);   // Delete the fullpath image
            }

            if (ReportData.SharedInstance.CurrentStatementData.UnuploadedAudioUri != null)
            {
                // Audio is queued with index -1 and the shared audio key, replacing any audio
                // upload still pending.
                UploadMedia(MediaTypeEnumeration.Audio, ReportData.SharedInstance.CurrentStatementData.UnuploadedAudioUri, -1, null);
            }

            // Wait for upload to complete
            await (_activeService ?? ExecuteQueue());           // Run queue synchronously to prevent error
            RunQueue = false;

            // Values are copied into an object dictionary so later entries can hold lists and
            // nested dictionaries instead of strings.
            var sessionData = new Dictionary<string, object>();
            foreach (var key in sessionValues)
            {
                sessionData.Add(key.Key, key.Value);
            }

            // The emergency flag is sent as the string "True", not as a boolean.
            if (ReportData.SharedInstance.EmergencyMode)
            {
                sessionData.Add("IsEmergency", "True");
            }

            // Save the materials and their quantity
            if (sessionData.ContainsKey(StatementProperties.StatementMaterials))
                sessionData.Remove(StatementProperties.StatementMaterials);
            // For materials, working situations and contributions, any caller-supplied value is
            // dropped and the ReportData list is added only when it has entries.
            if (ReportData.SharedInstance.CurrentStatementData.MaterialsDataList.Count > 0)
            {
                sessionData.Add(StatementProperties.StatementMaterials, ReportData.SharedInstance.CurrentStatementData.MaterialsDataList);
            }
            if (sessionData.ContainsKey(StatementProperties.InvolvedWorkingSituations))
                sessionData.Remove(StatementProperties.InvolvedWorkingSituations);
            if (ReportData.SharedInstance.CurrentStatementData.InvolvedWorkingSituationOption.Count > 0)
            {
                sessionData.Add(StatementProperties.InvolvedWorkingSituations, ReportData.SharedInstance.CurrentStatementData.InvolvedWorkingSituationOption);
            }
            if (sessionData.ContainsKey(StatementProperties.ContributionOptions))
                sessionData.Remove(StatementProperties.ContributionOptions);
            if (ReportData.SharedInstance.CurrentStatementData.ContributionOptions.Count > 0)
            {
                sessionData.Add(StatementProperties.ContributionOptions, ReportData.SharedInstance.CurrentStatementData.ContributionOptions);
            }
            // Every injury value must parse as a boolean ("True"/"False", any case); bool.Parse
            // throws otherwise, and that exception leaves this method.
            if (injuryValues != null)
            {
                var dict = new Dictionary<string, bool>();
                foreach (var key in injuryValues)
                {
                    dict.Add(key.Key, bool.Parse(key.Value));
                }
                sessionData.Add("BodyParts", dict);
            }

            // AudioId is always removed and re-added with AudioDuration only when positive, so an
            // audio id of 0 sends neither key.
            sessionData.Remove(nameof(ReportData.SharedInstance.CurrentStatementData.AudioId));
            if (ReportData.SharedInstance.CurrentStatementData.AudioId > 0)
            {
                sessionData.Add(nameof(ReportData.SharedInstance.CurrentStatementData.AudioId), ReportData.SharedInstance.CurrentStatementData.AudioId);
                sessionData.Add(nameof(ReportData.SharedInstance.CurrentStatementData.AudioDuration), ReportData.SharedInstance.CurrentStatementData.AudioDuration);
            }

            try
            {
                // Witnesses arrive as a JSON string and are replaced by the deserialized list so
                // they are posted as an array rather than as an embedded string.
                var findStatementWitnesses = sessionData.FirstOrDefault(s => s.Key == StatementProperties.WitnessPass.StatementWitnesses);
                if (!findStatementWitnesses.Equals(null))
                {
                    if (findStatementWitnesses.Value != null)
                    {
                        sessionData.Remove(findStatementWitnesses.Key);
                        List<StatementWitnessesProperties> statement = JsonConvert.DeserializeObject<List<StatementWitnessesProperties>>(findStatementWitnesses.Value.ToString());
                        sessionData.Add(StatementProperties.WitnessPass.StatementWitnesses, statement);
                    }
                }

                // Each vehicle's answers become an object dictionary whose TrailerImages entry is
                // replaced by the IDs of that vehicle's trailer photos, matched by index in
                // VehicleDataList.
                var vehicleData = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Select(v => v.Answers).ToList();
                var forwardedVehicles = new List<Dictionary<string, object>>();
                for (var i = 0; i < vehicleData.Count(); i++)
                {

                    var customDictionary = vehicleData[i].ToDictionary(k => k.Key, k => (object)k.Value);

                    customDictionary.Remove(StatementProperties.MotorVehicleStatementProperties.TrailerImages);
                    customDictionary.Add(StatementProperties.MotorVehicleStatementProperties.TrailerImages, ReportData.SharedInstance.CurrentStatementData.VehicleDataList.ElementAt(i).TrailerPhotoURLs.Select(trailer => trailer.ID));

                    forwardedVehicles.Add(customDictionary);
                }

                if (sessionData.ContainsKey("StatementMotorVehicles"))
                    sessionData.Remove("StatementMotorVehicles");

                sessionData.Add("StatementMotorVehicles", forwardedVehicles);
            }
            catch (Exception)
            {
                // If anything in the block above throws, such as malformed witness JSON, vehicles
                // are sent as their raw answer dictionaries without trailer-ID substitution;
                // witness changes made before the failure remain.
                var vehicleData = ReportData.SharedInstance.CurrentStatementData.VehicleDataList.Select(v => v.Answers).ToList();

                if (sessionData.ContainsKey("StatementMotorVehicles"))
                    sessionData.Remove("StatementMotorVehicles");
                sessionData.Add("StatementMotorVehicles", vehicleData);
            }

            // ImageIds holds the server ids collected by upload success actions and is sent only
            // when non-empty.
            if (ReportData.SharedInstance.CurrentStatementData.ImageIds.Count > 0)
            {
                sessionData.Add("ImageIds", ReportData.SharedInstance.CurrentStatementData.ImageIds);
            }

            // FirstOrDefault on the dictionary yields a pair with a null Key when the tag entry is
            // absent, which the Key check below relies on; present tags are a JSON array of ints.
            var findTagsList = sessionData.Where(s => s.Key == StatementProperties.CompanyTag.ObservationTags).FirstOrDefault();

            if (findTagsList.Key != null && findTagsList.Value != null)
            {
                sessionData.Remove(findTagsList.Key);

                List<int> tags = JsonConvert.DeserializeObject<List<int>>(findTagsList.Value.ToString());
                sessionData.Add(StatementProperties.CompanyTag.ObservationTags, tags);
            }
            // Common fields are added before the empty-value filter, so they pass through it too.
            AddCommonValuesForUpdateIncident(sessionData);

            // Filter out empty values
            sessionData = sessionData.Where(kV => !string.IsNullOrWhiteSpace(kV.Value?.ToString())).ToDictionary(k => k.Key, v => v.Value);
            // The filter tests each value's ToString, so strings that are null or blank are
            // dropped, while collections print their type name and are always kept, even when
            // empty.
            var postSessionContent = new JsonContent(sessionData);

            // Posted through the "api/mobile/" client. The body is parsed before the status check,
            // so a non-JSON reply throws out of the method.
            var response = await Client.PostAsync(urlString, postSessionContent).ConfigureAwait(false);
            var respString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var result = JsonConvert.DeserializeObject<UpdateIncidentResponse>(respString);
            // The returned IncidentId and StatementId are stored before draining, so MakeUrl of
            // leftover requests sees them; IsSuccessful false returns the raw reply and keeps the
            // report data.
            if (response.IsSuccessStatusCode)
            {
                ReportData.SharedInstance.CurrentStatementData.IncidentId = result.IncidentId;
                ReportData.SharedInstance.CurrentStatementData.StatementId = result.StatementId;
                if (!result.IsSuccessful)
                {
                    return new ResponseObject(respString);
                }

                // TryDequeue only reads the head, and each pass either removes it or increments
                // TimesAttempted until it is removed on the third failure, so the loop ends.
                // Success actions are not run here.
                while (TryDequeue(out var service))
                {
                    var url = service.MakeUrl(ReportData.SharedInstance.CurrentStatementData);

                    HttpResponseMessage reqResult;
                    switch (service.ServiceType)
                    {
                        case ServiceTypeEnumeration.Post:
                            reqResult = await Client.PostAsync(url, service.Content).ConfigureAwait(false);
                            break;
                        case ServiceTypeEnumeration.Delete:
                            reqResult = await Client.DeleteAsync(url).ConfigureAwait(false);
                            break;
                        default:
                            reqResult = null;
                            break;
                    }

                    // A 204 counts as done at once; any other success counts only when the body's
                    // Error is empty.
                    if (reqResult.IsSuccessStatusCode)
                    {
                        // Check for status code 204
                        if (reqResult.StatusCode == HttpStatusCode.NoContent)
                        {
                            _serviceQueue.Remove(service);
                        }
                        else
                        {
                            var resultData = await reqResult.Content.ReadAsStringAsync().ConfigureAwait(false);
                            var data = JsonConvert.DeserializeObject<ResponseObject>(resultData);
                            if (string.IsNullOrEmpty(data.Error))
                            {
                                _serviceQueue.Remove(service);
                            }
                        }
                    }
                    // An item still queued after its request counts as a failed attempt; an item
                    // failing every time is removed on its third pass.
                    if (_serviceQueue.Contains(service))
                    {
                        service.TimesAttempted++;
                        if (service.TimesAttempted >= 3) { _serviceQueue.Remove(service); }
                    }
                }

                // Return to empty state
                ReportData.SharedInstance.CurrentStatementData.Clear();
                // Reached only after a successful post with IsSuccessful true; every failure above
                // returns first and leaves the report in place.
                ReportData.SharedInstance.EmergencyMode = false;
                ReportData.SharedInstance.IncognitoMode = false;
                ReportData.SharedInstance.IsWasPreventativeactions = false;
                ReportData.SharedInstance.ReportDraftId = 0;
                ReportData.SharedInstance.AudioRecordingBase64 = null;
                ReportData.SharedInstance.AudioRecordingType = null;
                ReportData.SharedInstance.AudioRecordingFilepath = null;

                _currentUserState?.ClearCurrentReportState();
            }
            else
            {
                return new ResponseObject(respString);
            }
            // Callers detect success by the empty Error; ResponseCode is not assigned on this
            // path.
            return new ResponseObject() { Error = string.Empty }; // no response returned
        }

        /// <summary>
        ///     Queue the media to be uploaded
        /// </summary>
        /// <param name="mType">MediaTypeEnumeration: Audio or Photo</param>
        /// <param name="filename">Full path of the media file</param>
        /// <param name="imageIndex">
        ///     This is used to get the location of the captions.
        ///     For example, by default, the first element element in the data structure is destined for the first image path
        /// </param>
        public static void UploadMedia(MediaTypeEnumeration mType, string filename, int imageIndex = -1, PhotoData photoData = null, string description = "")
        {

            // Listeners get IsUploading true when the upload is queued; the matching false is sent
            // only from the success action, so an upload that never succeeds never sends it.
            MessagingCenter.Send(new UploadModel { IsUploading = true }, "Uploading");
            // The file name without its extension becomes part of the queue key, so queuing
            // "/x/photo12.png" again replaces a pending "Upload_photo12".
            var storageKey = System.IO.Path.GetFileNameWithoutExtension(filename);
            // Bytes are read and encoded now, at queue time, so the file may be deleted once this
            // call returns.
            var imageData = DependencyService.Get<IFileHandler>().GetBytesOfFile(filename);
            var base64Content = Convert.ToBase64String(imageData);
            var serviceObj = new QueueObject();
            string mediaType;
            switch (mType)
            {
                case MediaTypeEnumeration.Photo:
                    mediaType = "png";
                    break;
                case MediaTypeEnumeration.Audio:
                    // Audio uses the m4a extension on Android and aac on every other platform.
                    mediaType = SafetyProduct.Utilities.Helper.IsAndroid ? "m4a" : "aac";
                    break;
                default:
                    mediaType = "";
                    break;
            }
            // The URL is fixed when queued and ignores the statement data it is given; a photo
            // with index 2 yields "savefile?type=png&imageIndex=2".
            serviceObj.MakeUrl = (data) =>
            {
                var savedImageType = mediaType;
                var url = string.Format("savefile?type={0}&imageIndex={1}", savedImageType, imageIndex);
                return url;
            };
            // ExecuteQueue copies these into the shared client's Accept header before sending this
            // request.
            serviceObj.AdditionalHeaders = new List<MediaTypeWithQualityHeaderValue>()
            {
                new MediaTypeWithQualityHeaderValue("application/json")
            };
            try
            {
                // The JSON is assembled by hand with double quotes in the description escaped; it
                // reads { "Description": "...", "Content" : "<base64>" }, or only Content when the
                // description is empty.
                var escapedDescription = description.Replace("\"", "\\\"");
                var json = string.Format(" {{ {1} \"Content\" : \"{0}\" }}", base64Content, !string.IsNullOrEmpty(escapedDescription) ? "\"Description\": \"" + escapedDescription + "\"," : "");
                serviceObj.Content = new StringContent(json, Encoding.UTF8, "application/json");

            }
            catch (Exception)
            {

            }

            switch (mType)
            {
                case MediaTypeEnumeration.Photo:
                    {
                        serviceObj.Key = "Upload_" + storageKey;    // Replace the pervious task if the new one has the same key
                        // The server replies with a FileStorageKey; the local file is renamed to
                        // it, the key is parsed as the image id (0 if not numeric) and both the
                        // photo collections and the stored paths are updated before the finished
                        // message.
                        serviceObj.SuccessAction = async (response) =>
                        {
                            var result = JsonConvert.DeserializeObject<SaveFileResponse>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            var newPath = DependencyService.Get<IFileHandler>().RenameFile(filename, result.FileStorageKey);
                            int.TryParse(result.FileStorageKey, out var imageId);
                            AddPhotoDataToTheRightPhotoCollection(photoData, imageId);
                            UpdateUrlInTheReportData(filename, newPath, imageId);
                            MessagingCenter.Send(new UploadModel { IsUploading = false, ImageID = imageId, FileName = newPath }, "Uploading");
                        };
                        break;
                    }
                case MediaTypeEnumeration.Audio:
                    {
                        serviceObj.Key = _audioUploadKey;    // Replace pervious task
                        // Stores the parsed id as AudioId, points the recording path and type at
                        // the renamed file and drops the base64 copy so the file is the only
                        // source.
                        serviceObj.SuccessAction = async (response) =>
                        {
                            var result = JsonConvert.DeserializeObject<SaveFileResponse>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                            int.TryParse(result.FileStorageKey, out var audioId);
                            ReportData.SharedInstance.CurrentStatementData.AudioId = audioId;
                            var newPath = DependencyService.Get<IFileHandler>().RenameFile(filename, result.FileStorageKey);
                            ReportData.SharedInstance.AudioRecordingFilepath = newPath;
                            ReportData.SharedInstance.AudioRecordingBase64 = null;
                            ReportData.SharedInstance.AudioRecordingType = System.IO.Path.GetExtension(newPath);
                            MessagingCenter.Send(new UploadModel { IsUploading = false }, "Uploading");
                        };
                        break;
                    }
            }

            // Enqueue replaces any pending item with the same key and starts the worker when none
            // is running.
            Enqueue(serviceObj);
        }

        /// <summary>
        /// Passes straight through to the audit service.
        /// </summary>
        public static Task<int> UploadSignatureAsync(string signatureBase64)
        {
            return _auditService.UploadSignatureAsync(signatureBase64);
        }

        /// <summary>
        /// Routes an uploaded photo by ImageDataType. CAPA, employee-citation, third-party-citation
        /// and trailer photos are appended to their list unless an entry with the same ImageURI
        /// exists; a null list skips the add because null == false is false. The four vehicle-side
        /// photos go nowhere, and every other case, a null photoData included, adds the id to
        /// ImageIds.
        /// </summary>
        private static void AddPhotoDataToTheRightPhotoCollection(PhotoData photoData, int imageId)
        {
            if (photoData?.ImageDataType == ImageDataType.CAPAImage)
            {
                if (ReportData.SharedInstance.CAPAPhotoURLs?.Any(image => image.ImageURI == photoData.ImageURI) == false)
                {
                    ReportData.SharedInstance.CAPAPhotoURLs.Add(photoData);
                }
            }
            else if (photoData?.ImageDataType == ImageDataType.DidEmployeeReciveACitation)
            {
                if (ReportData.SharedInstance.EmployeeCitationURLs?.Any(image => image.ImageURI == photoData.ImageURI) == false)
                {
                    ReportData.SharedInstance.EmployeeCitationURLs.Add(photoData);
                }
            }
            else if (photoData?.ImageDataType == ImageDataType.DidThirdPartyReciveACitation)
            {
                if (ReportData.SharedInstance.ThirdPartyCitationURLs?.Any(image => image.ImageURI == photoData.ImageURI) == false)
                {
                    ReportData.SharedInstance.ThirdPartyCitationURLs.Add(photoData);
                }
            }
            else if (photoData?.ImageDataType == ImageDataType.TrailerImages)
            {
                if (ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs?.Any(image => image.ImageURI == photoData.ImageURI) == false)
                {
                    ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs.Add(photoData);
                }
            }
            else if (photoData?.ImageDataType != ImageDataType.PhotoOfLeftVehicle
                && photoData?.ImageDataType != ImageDataType.PhotoOfRightVehicle
                && photoData?.ImageDataType != ImageDataType.PhotoOfBackVehicle
                && photoData?.ImageDataType != ImageDataType.PhotoOfFrontVehicle)
            {
                ReportData.SharedInstance?.CurrentStatementData?.ImageIds?.Add(imageId);
            }
        }

        /// <summary>
        /// In each of the four lists, the first entry with the old path is replaced at the same
        /// position by a new PhotoData with the new path and the old description; [a, old, b]
        /// becomes [a, new, b]. The PhotoURLs replacement carries no ID, the others carry the image
        /// id.
        /// </summary>
        private static void UpdateUrlInTheReportData(string fileName, string newPath, int imageId)
        {
            for (var i = 0; i < ReportData.SharedInstance.PhotoURLs.Count; i++)
            {
                var item = ReportData.SharedInstance.PhotoURLs[i];

                if (item.ImageURI == fileName)
                {
                    ReportData.SharedInstance.PhotoURLs.RemoveAll(t => t.ImageURI == fileName);
                    ReportData.SharedInstance.PhotoURLs.Insert(i, new PhotoData { ImageURI = newPath, ImageDescription = item.ImageDescription });
                    break;
                }
            }
            for (var i = 0; i < ReportData.SharedInstance.CAPAPhotoURLs.Count; i++)
            {
                var item = ReportData.SharedInstance.CAPAPhotoURLs[i];

                if (item.ImageURI == fileName)
                {
                    ReportData.SharedInstance.CAPAPhotoURLs.RemoveAll(t => t.ImageURI == fileName);
                    ReportData.SharedInstance.CAPAPhotoURLs.Insert(i, new PhotoData { ImageURI = newPath, ImageDescription = item.ImageDescription, ID = imageId });
                    break;
                }
            }
            for (var i = 0; i < ReportData.SharedInstance.EmployeeCitationURLs.Count; i++)
            {
                var item = ReportData.SharedInstance.EmployeeCitationURLs[i];

                if (item.ImageURI == fileName)
                {
                    ReportData.SharedInstance.EmployeeCitationURLs.RemoveAll(t => t.ImageURI == fileName);
                    ReportData.SharedInstance.EmployeeCitationURLs.Insert(i, new PhotoData { ImageURI = newPath, ImageDescription = item.ImageDescription, ID = imageId });
                    break;
                }
            }
            for (var i = 0; i < ReportData.SharedInstance.ThirdPartyCitationURLs.Count; i++)
            {
                var item = ReportData.SharedInstance.ThirdPartyCitationURLs[i];

                if (item.ImageURI == fileName)
                {
                    ReportData.SharedInstance.ThirdPartyCitationURLs.RemoveAll(t => t.ImageURI == fileName);
                    ReportData.SharedInstance.ThirdPartyCitationURLs.Insert(i, new PhotoData { ImageURI = newPath, ImageDescription = item.ImageDescription, ID = imageId });
                    break;
                }
            }
        }

        /// <summary>
        ///     Queue the media to be deleted
        /// </summary>
        /// <param name="mType">MediaTypeEnumeration: Audio or Photo</param>
        /// <param name="storageFileKey">This should be the file name/key assigned by the webserver after upload</param>
        public static void DeleteMedia(MediaTypeEnumeration mType, string storageFileKey)
        {
            // Queues a DELETE for "DeleteFile?fileId=" plus the key. These items have no Key, so
            // delete requests never replace one another.
            try
            {
                Enqueue(new QueueObject()
                {
                    MakeUrl = (data) => "DeleteFile?fileId=" + storageFileKey,
                    SuccessAction = new Action<HttpResponseMessage>((message) =>
                    {
                        // On success a photo's id (the key parsed as int, 0 if not numeric) is
                        // removed from ImageIds, while audio clears both AudioId and
                        // AudioDuration.
                        if (message.IsSuccessStatusCode)
                        {
                            int.TryParse(storageFileKey, out var statementImageId);
                            if (mType == MediaTypeEnumeration.Photo)
                            {
                                ReportData.SharedInstance.CurrentStatementData.ImageIds.Remove(statementImageId);
                            }
                            else
                            {
                                ReportData.SharedInstance.CurrentStatementData.AudioId = 0;
                                ReportData.SharedInstance.CurrentStatementData.AudioDuration = null;
                            }
                        }
                    }),
                    ServiceType = ServiceTypeEnumeration.Delete
                });
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        ///     Upload imforamtion about an incident
        /// </summary>
        public static void SaveIncident()
        {
            // Stops the live loop, snapshots the statement data and the queue, and empties the
            // live queue so the next incident starts clean; the snapshot is then sent in the
            // background against the closing data.
            RunQueue = false;   // Stop queue execution

            // MakeUrl in the background task is given closingReportData rather than the live
            // CurrentStatementData that the next incident will fill.
            var closingReportData = ReportData.SharedInstance.CurrentStatementData.Copy();
            var oldServiceQueue = new QueueObject[_serviceQueue.Count];
            _serviceQueue.CopyTo(oldServiceQueue);  // Save current queue
            _serviceQueue.Clear();                  // Clear actual queue for new incident

            Task.Run(async () =>
            {
                var queuePos = 0;   // Use instead of foreach since it will throw an Exception for modifying the collection during execution
                // The position advances only on success or on an item's third failure; offline,
                // the task waits 30 seconds and retries the same position without counting an
                // attempt, so it keeps waiting as long as there is no network.
                while (queuePos < oldServiceQueue.Length)
                {
                    if (HasNetworkConnection())
                    {
                        var service = oldServiceQueue[queuePos];
                        // The shared client's Accept header is rebuilt from each item's
                        // AdditionalHeaders before its request.
                        Client.DefaultRequestHeaders.Accept.Clear();
                        if (service.AdditionalHeaders != null)
                        {
                            foreach (var header in service.AdditionalHeaders)
                            {
                                Client.DefaultRequestHeaders.Accept.Add(header);
                            }
                        }

                        try
                        {
                            var url = service.MakeUrl(closingReportData);

                            HttpResponseMessage reqResult;
                            switch (service.ServiceType)
                            {
                                case ServiceTypeEnumeration.Post:
                                    reqResult = await Client.PostAsync(url, service.Content).ConfigureAwait(false);
                                    break;
                                case ServiceTypeEnumeration.Delete:
                                    reqResult = await Client.DeleteAsync(url).ConfigureAwait(false);
                                    break;
                                default:
                                    reqResult = null;
                                    break;
                            }

                            // Success means a 204 or a body whose IsSuccessful is true; success
                            // actions are not run on this path.
                            if (reqResult.IsSuccessStatusCode)
                            {
                                // Check for status code 204
                                if (reqResult.StatusCode == HttpStatusCode.NoContent)
                                {
                                    queuePos++;
                                    continue;
                                }
                                else
                                {
                                    var resultData = await reqResult.Content.ReadAsStringAsync().ConfigureAwait(false);
                                    var data = JsonConvert.DeserializeObject<ResponseObject>(resultData);
                                    if (data.IsSuccessful)
                                    {
                                        queuePos++;
                                        continue;
                                    }
                                    // Attempts are counted on the QueueObject itself, so failures
                                    // from an earlier ExecuteQueue run carry over; an item already
                                    // tried twice moves on after one more failure here.
                                    service.TimesAttempted++;
                                    if (service.TimesAttempted >= 3) { queuePos++; }
                                }
                            }
                            else
                            {
                                service.TimesAttempted++;
                                if (service.TimesAttempted >= 3) { queuePos++; }
                            }
                        }
                        catch (Exception)
                        {
                            service.TimesAttempted++;
                            if (service.TimesAttempted >= 3) { queuePos++; }
                        }
                    }
                    else
                    {
                        await Task.Delay(TimeSpan.FromSeconds(30));
                    }
                }
            });
        }

        /// <summary>
        ///     Try to get an item from the service
        /// </summary>
        /// <param name="item">((QueueObject) obj) ? obj : null</param>
        /// <returns>True if item is not null</returns>
        static bool TryDequeue(out QueueObject item)
        {
            // Reads the head without removing it; repeated calls return the same item until a
            // caller removes it from _serviceQueue.
            lock (_serviceQueue)
            {
                if (_serviceQueue.Count == 0)
                {
                    item = null;
                    return false;
                }
                item = _serviceQueue[0];
                return true;
            }
        }

        /// <summary>
        /// Under the lock, removes at most one earlier item with the same non-null Key, appends the
        /// new one at the end and starts the worker if none runs; items with a null Key are always
        /// appended.
        /// </summary>
        static void Enqueue(QueueObject item)
        {
            lock (_serviceQueue)
            {
                // Check for prior task of the same kind
                if (item.Key != null)
                {
                    foreach (var prior in _serviceQueue)
                    {
                        if (prior.Key == item.Key)
                        {
                            _serviceQueue.Remove(prior);
                            break;  // Prevents error on iterator change
                        }
                    }
                }
                _serviceQueue.Add(item);
                if (_activeService == null)
                {
                    // _activeService is assigned inside the lock, so a second Enqueue under the
                    // same lock sees the running loop and does not start another.
                    _activeService = Task.Run(ExecuteQueue);
                }
            }
        }

        /// <summary>
        /// Works the head of the queue until it is empty or RunQueue goes false. A 204 success
        /// moves on at once, another success waits 1 second, and each failure waits 15 seconds.
        /// Offline it waits 15 seconds without counting an attempt. An item is removed on success
        /// or on its third failure, so a steadily failing head holds the queue for three 15-second
        /// waits plus request time.
        /// </summary>
        private static async Task ExecuteQueue()
        {
            RunQueue = true;
            QueueObject nextInQueue;
            while (TryDequeue(out nextInQueue) && RunQueue)
            {
                // Accept is cleared at the top of every pass, before the network check, so no item
                // inherits the previous item's headers.
                Client.DefaultRequestHeaders.Accept.Clear();
                if (HasNetworkConnection())
                {
                    if (nextInQueue.AdditionalHeaders != null)
                    {
                        foreach (var mediaType in nextInQueue.AdditionalHeaders)
                        {
                            Client.DefaultRequestHeaders.Accept.Add(mediaType);
                        }
                    }
                    try
                    {
                        // URLs are built from the live statement data, so items queued before the
                        // incident has ids see whatever ReportData holds at send time.
                        var url = nextInQueue.MakeUrl(ReportData.SharedInstance.CurrentStatementData);

                        HttpResponseMessage response;
                        switch (nextInQueue.ServiceType)
                        {
                            case ServiceTypeEnumeration.Post:
                                response = await Client.PostAsync(url, nextInQueue.Content).ConfigureAwait(false);
                                break;
                            case ServiceTypeEnumeration.Delete:
                                response = await Client.DeleteAsync(url).ConfigureAwait(false);
                                break;
                            default:
                                response = null;
                                break;
                        }

                        // Success actions run only after the item is removed, so an action that
                        // re-queues the same key is not dropped by Enqueue's replacement.
                        if (response.IsSuccessStatusCode)
                        {
                            // Check for status code 204
                            if (response.StatusCode == HttpStatusCode.NoContent)
                            {
                                _serviceQueue.Remove(nextInQueue);
                                if (nextInQueue.SuccessAction != null) { nextInQueue.SuccessAction(response); }
                            }
                            else
                            {
                                var resultData = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                                var data = JsonConvert.DeserializeObject<ResponseObject>(resultData);
                                if (data.IsSuccessful)
                                {
                                    _serviceQueue.Remove(nextInQueue);
                                    if (nextInQueue.SuccessAction != null) { nextInQueue.SuccessAction(response); }
                                    await Task.Delay(TimeSpan.FromSeconds(1));
                                }
                                else
                                {
                                    // FailureAction gets the reason phrase; the attempt is then
                                    // counted and the item is dropped on the third failure.
                                    if (nextInQueue.FailureAction != null) { nextInQueue.FailureAction(new Exception(response.ReasonPhrase)); }
                                    nextInQueue.TimesAttempted++;
                                    if (nextInQueue.TimesAttempted >= 3) { _serviceQueue.Remove(nextInQueue); }
                                    await Task.Delay(TimeSpan.FromSeconds(15));
                                }
                            }
                        }
                        else
                        {
                            if (nextInQueue.FailureAction != null) { nextInQueue.FailureAction(new Exception(response.ReasonPhrase)); }
                            nextInQueue.TimesAttempted++;
                            if (nextInQueue.TimesAttempted >= 3) { _serviceQueue.Remove(nextInQueue); }
                            await Task.Delay(TimeSpan.FromSeconds(15));
                        }
                    }
                    catch (Exception)
                    {
                        // Exceptions count as attempts like failed responses, but FailureAction is
                        // not called for them.
                        nextInQueue.TimesAttempted++;
                        if (nextInQueue.TimesAttempted >= 3) { _serviceQueue.Remove(nextInQueue); }
                        await Task.Delay(TimeSpan.FromSeconds(15));
                    }
                }
                else
                {
                    await Task.Delay(TimeSpan.FromSeconds(15));
                }
            }
            // Cleared on exit so the next Enqueue starts a fresh loop.
            _activeService = null;
        }

        /// <summary>
        /// Mutates the given dictionary in place from ReportData. FacilityId is added only when
        /// absent and non-empty, and int.Parse throws on a non-numeric value. FacilitiesLocationId,
        /// IsIncognito, Type and the three image-id lists always overwrite any caller values.
        /// </summary>
        public static void AddCommonValuesForUpdateIncident(Dictionary<string, object> dict)
        {
            if (!string.IsNullOrEmpty(ReportData.SharedInstance.CurrentStatementData.FacilityId))
            {
                if (!dict.ContainsKey(StatementProperties.FacilityId))
                {
                    dict.Add(StatementProperties.FacilityId, int.Parse(ReportData.SharedInstance.CurrentStatementData.FacilityId));
                }
            }

            if (dict.ContainsKey(StatementProperties.FacilitiesLocationId))
            {
                dict.Remove(StatementProperties.FacilitiesLocationId);
            }
            dict.Add(StatementProperties.FacilitiesLocationId, ReportData.SharedInstance.FacilitiesLocationId);

            if (dict.ContainsKey(StatementProperties.IsIncognito))
            {
                dict.Remove(StatementProperties.IsIncognito);
            }
            dict.Add(StatementProperties.IsIncognito, ReportData.SharedInstance.IncognitoMode);

            if (dict.ContainsKey(StatementProperties.Type))
            {
                dict.Remove(StatementProperties.Type);
            }

            // Side effect: a report type of None is written back to the shared ReportData as
            // CloseCall before being sent as its int value.
            if (ReportData.SharedInstance.CurrentReportType == ReportTypeEnumeration.None)
            {
                ReportData.SharedInstance.CurrentReportType = ReportTypeEnumeration.CloseCall;
            }

            dict.Add(StatementProperties.Type, (int)ReportData.SharedInstance.CurrentReportType);

            // A nonzero ReportData draft id replaces any caller value, while a zero one leaves a
            // caller-supplied ReportDraftId as it is.
            if (dict.ContainsKey(StatementProperties.ReportDraftId) && ReportData.SharedInstance.ReportDraftId != 0)
            {
                dict.Remove(StatementProperties.ReportDraftId);
            }

            if (ReportData.SharedInstance.ReportDraftId != 0)
            {
                dict.Add(StatementProperties.ReportDraftId, ReportData.SharedInstance.ReportDraftId);
            }

            if (dict.ContainsKey(StatementProperties.PreventativeActionImagesIds))
            {
                dict.Remove(StatementProperties.PreventativeActionImagesIds);
            }

            // Photos whose ID is still 0 are left out. The Select is deferred, so the IDs are read
            // when the dictionary is serialized rather than now.
            dict.Add(StatementProperties.PreventativeActionImagesIds, ReportData.SharedInstance.CAPAPhotoURLs?.Where(img => img.ID != 0).Select(image => image.ID));

            if (dict.ContainsKey(StatementProperties.Citation.CompanyCitationImageIds))
            {
                dict.Remove(StatementProperties.Citation.CompanyCitationImageIds);
            }

            dict.Add(StatementProperties.Citation.CompanyCitationImageIds, ReportData.SharedInstance.EmployeeCitationURLs?.Where(img => img.ID != 0).Select(image => image.ID));

            if (dict.ContainsKey(StatementProperties.Citation.DriverCitationImageIds))
            {
                dict.Remove(StatementProperties.Citation.DriverCitationImageIds);
            }

            dict.Add(StatementProperties.Citation.DriverCitationImageIds, ReportData.SharedInstance.ThirdPartyCitationURLs?.Where(img => img.ID != 0).Select(image => image.ID));
        }



        /// <summary>
        /// A URI containing "http" is downloaded and encoded to base64 first; any other URI passes
        /// an empty string so UploadAuditImageAsync reads the local file. Returns the server image
        /// id, or 0 on failure.
        /// </summary>
        public async static Task<long> UploadMultiAssetImageAsync(string uri, string description)
        {
            var photo = new SafetyProduct.Legacy.Data.Audit.PhotoData()
            {
                ImageURI = uri,
                ImageDescription = description
            };

            var base64Content = string.Empty;
            if (photo.ImageURI.Contains("http"))
            {
                base64Content = await photo.ImageURI.ToBase64FromUrlAsync();
            }

            var result = await WebServices.UploadAuditImageAsync(photo, base64Content);
            return result;
        }

        /// <summary>
        /// GETs the clear-cache resource through the "api/mobile/" client; the returned task
        /// completes with the response, which nothing here inspects.
        /// </summary>
        public static Task ClearCacheAsync()
        {
            return Client.GetAsync(HttpMethods.ClearCache);
        }
        #endregion
    }
}
