/*
 * Keeps incident statements and audit forms in the local SQLite store while the device is offline,
 * and sends them to the web service later. The Enqueue methods write rows. RunQueueAsync then
 * tries each stored statement, followed by each stored audit, and deletes a row only after the
 * server accepts it. For a statement, FinishEndSessionMediaUploadAsync uploads the pending photos
 * and audio and sorts the returned IDs into the instance's lists. SendReportAsync and
 * AddCommonValuesForUpdateIncident read those lists to build the UpdateIncident request, so the
 * media step must finish before the send for each item. Each audit has its fail-result, question,
 * asset and signature images uploaded before the form is submitted or saved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Prism.Ioc;
using Acr.UserDialogs;
using SQLite;
using Xamarin.Forms;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Enums;
using SafetyProduct.ViewModels;
using SafetyProduct.Models;
using SafetyProduct.Resources;
using SafetyProduct.Models.Draft;
using SafetyProduct.Data.Remote.Services.GetAllDataService;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Models.Tasks;
using SafetyProduct.Views.UserSettings;

namespace SafetyProduct.Data.Offline_Queue
{
    /// <summary>
    /// Holds service references taken from the app's Prism container, plus per-statement scratch
    /// lists. Those lists are filled during the media upload and emptied once the request
    /// dictionary has been built.
    /// </summary>
    public class OfflineQueue
    {
        /// <summary>
        /// Read and cleared by the audit path, which resets the current audit form after each
        /// upload and when the saved-forms page is reloaded.
        /// </summary>
        private readonly ICurrentUserState? _currentUserState;
        private readonly IPhotoHelperService _photoHelperService;
        private readonly IGetAllData _getAllDataService;
        private static OfflineQueue _offlineQueue;

        /// <summary>
        /// Resolves each service from the container of the running App, so an instance can only be
        /// built once Application.Current is that App and its container is set up.
        /// </summary>
        public OfflineQueue()
        {
            if (_currentUserState is null)
            {
                _currentUserState = (Xamarin.Forms.Application.Current as App)!.Container.Resolve<ICurrentUserState>();
            }
            if (_photoHelperService is null)
            {
                _photoHelperService =(Xamarin.Forms.Application.Current as App)!.Container.Resolve<IPhotoHelperService>();
            }
            if (_getAllDataService is null)
            { 
                _getAllDataService = ((App)Xamarin.Forms.Application.Current)!.Container.Resolve<IGetAllData>();
            }
        }

        /// <summary>
        /// Creates the instance on first access and returns the same one afterwards, so every
        /// caller shares its event and scratch lists.
        /// </summary>
        public static OfflineQueue SharedInstance
        {
            get
            {
                if (_offlineQueue == null)
                {
                    _offlineQueue = new OfflineQueue();
                }
                return _offlineQueue;
            }
        }

        /// <summary>
        /// Raised once for each statement or audit the server accepts, before its row is deleted.
        /// </summary>
        public event EventHandler<OfflineQueueEventArgs>? OnItemSent;

        /// <summary>
        /// Collects photos typed as CAPA images together with their server IDs during the media
        /// upload. AddCommonValuesForUpdateIncident turns them into the preventative-action image
        /// ID list.
        /// </summary>
        List<PhotoData> _unuploadedCapaImagesList = new List<PhotoData>();
        /// <summary>
        /// Third-party citation photos, sent as the driver citation image IDs.
        /// </summary>
        List<PhotoData> _unuploaded3PartyCitationImagesList = new List<PhotoData>();
        /// <summary>
        /// Employee citation photos, sent as the company citation image IDs.
        /// </summary>
        List<PhotoData> _unuploadedEmployeeCitationImagesList = new List<PhotoData>();
        /// <summary>
        /// Vehicle statements for the current item, deserialized from the stored JSON. Uploaded
        /// vehicle photos write their IDs and descriptions into each vehicle's Answers, indexed by
        /// the photo's MVIndex.
        /// </summary>
        List<MotorVehicleStatementDataModel> _vehicleDataList = new List<MotorVehicleStatementDataModel>();
        /// <summary>
        /// Trailer photos just uploaded. SendReportAsync attaches them to the vehicle whose
        /// position in _vehicleDataList equals their MVIndex.
        /// </summary>
        List<PhotoData> _unuploadedTrailerImagesList = new List<PhotoData>();

        /// <summary>
        /// Set for the duration of RunQueueAsync; the finally block clears it even when a send
        /// throws.
        /// </summary>
        public bool IsRunning
        {
            get;
            set;
        }

        /// <summary>
        /// Counts only the queued statement rows. Queued audits are not included.
        /// </summary>
        public int ReportsCount
        {
            get
            {
                return DataAccess.Instance.GetItemCount<StatementDataDb>();
            }
        }
        
        /// <summary>
        /// Statements are processed before audits. An exception from either step leaves the
        /// remaining rows in the store for a later run.
        /// </summary>
        public async Task RunQueueAsync()
        {
            try
            {
                IsRunning = true;

                await ExecuteEndSessionItemsAsync();

                await ExecuteAuditionsUploadAsync();
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// Drops every queued statement, audit and audit photo table without sending anything.
        /// </summary>
        public void FlushQueue()
        {
            DataAccess.Instance.DeleteTable<StatementDataDb>();
            DataAccess.Instance.DeleteTable<AuditionOfflineDataDb>();
            DataAccess.Instance.DeleteTable<AuditPhotoData>();
        }

        /// <summary>
        /// Inserts a new row; an existing row is not looked up first.
        /// </summary>
        public void EnqueueEndSession(StatementDataDb result)
        {
            DataAccess.Instance.InsertItem(result);
        }

        /// <summary>
        /// Copies the photo into an offline row. ExecuteAuditionsUploadAsync later finds that row
        /// by AuditInstanceID, uploads it and deletes it.
        /// </summary>
        public void EnqueueAuditPhoto(AuditPhotoData data)
        {    
            DataAccess.Instance.SaveItem(new AuditPhotoDataOffline()
            {
                AuditID = data.AuditID,
                AuditInstanceID = data.AuditInstanceID,
                ID = data.ID,
                ImageDescription = data.ImageDescription,
                ImageURI = data.ImageURI,
                Index = data.Index,
            });
        }
        /// <summary>
        /// Stores one pending audit as JSON columns. Only the newest save for a given InstanceID is
        /// kept, and the first row's CreatedDate is carried forward.
        /// </summary>
        public void EnqueueAudition(AuditForm auditForm, List<AuditQuestion> questions, List<AuditFailResult> failResults, List<ScoreItemFullModel> scores, bool isCompleted)
        {
            // Set before serialization so the stored form JSON carries the same completion flag as
            // the row.
            auditForm.IsComplete = isCompleted;
            var item = new AuditionOfflineDataDb
            {
                IsCompleted = isCompleted,
                InstanceID = auditForm.InstanceID,
                AuditForm = JsonConvert.SerializeObject(auditForm),
                AuditQuestionsList = JsonConvert.SerializeObject(questions),
                FailResultsList = JsonConvert.SerializeObject(failResults),
                ScoreResultsList = JsonConvert.SerializeObject(scores),
                SubmissionDate = DateTime.Now,
                ActiveFormId = auditForm.ActiveFormId,
                CreatedDate = auditForm.CreatedDate,
            };
            // Each pass looks up a stored row with this InstanceID, copies its CreatedDate onto
            // the new row and deletes it. The loop runs once per stored row and there cannot be
            // more matching rows than that, so by the end no earlier row for this instance
            // remains.
            var items = DataAccess.Instance.GetItems<AuditionOfflineDataDb>();
            for(int i = 0; i < items.Count; i++)
            {
                var oldItem = DataAccess.Instance.GetOfflineFormItem<AuditionOfflineDataDb>(auditForm.InstanceID);
                if (oldItem != null)
                {
                    item.CreatedDate = oldItem.CreatedDate;
                    DataAccess.Instance.DeleteItem<AuditionOfflineDataDb>(oldItem);
                }
            }
            // Inserted after the older rows are gone. Example: a form first queued on one day and
            // saved again later still keeps the first row's CreatedDate.
            DataAccess.Instance.InsertItem(item);
        }

        /// <summary>
        /// Sends queued statements one at a time. A statement whose media upload fails is skipped
        /// silently and stays queued. A statement the server rejects stays queued and shows a
        /// toast.
        /// </summary>
        async Task ExecuteEndSessionItemsAsync()
        {
            // OrderBy on a bool puts false before true, so statements not in emergency mode are
            // sent first.
            var items = DataAccess.Instance.GetItems<StatementDataDb>().OrderBy(i => i.IsEmergencyMode);

            foreach (var item in items)
            {
                // Fresh lists for every item, so photo IDs from one statement are never sent with
                // the next one.
                _unuploadedCapaImagesList = new List<PhotoData>();
                _unuploaded3PartyCitationImagesList = new List<PhotoData>();
                _unuploadedEmployeeCitationImagesList = new List<PhotoData>();
                _unuploadedTrailerImagesList = new List<PhotoData>();
                // Loaded before the media upload because the vehicle photo branches write into
                // these Answers dictionaries by index.
                _vehicleDataList = JsonConvert.DeserializeObject<List<MotorVehicleStatementDataModel>>(item.VehicleDataList);

                bool didMediaUploadFinish = await FinishEndSessionMediaUploadAsync(item);

                if (didMediaUploadFinish)
                {
                    if (await SendReportAsync(item))
                    {
                        // The count is read before the row is deleted, so it includes the item
                        // just sent. With two statements and one audit queued, sending the first
                        // statement reports 3.
                        OnItemSent?.Invoke(this , new OfflineQueueEventArgs()
                        {
                            CurrentQueueCount = DataAccess.Instance.GetItemCount<StatementDataDb>()
                                                + DataAccess.Instance.GetItemCount<AuditionOfflineDataDb>(),
                        });
                        // Deleted only after the server reports success, so a failed or
                        // interrupted send is retried on the next run.
                        DataAccess.Instance.DeleteItem(item);
                    }
                    else
                    {
                        ShowAlertToast(LocalizationStrings.UnsuccesUploadedFormInBackground);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the stored answers as a Dictionary&lt;string, object&gt;. Fields that were
        /// stored as JSON text are turned back into lists or objects, so they serialize as arrays
        /// rather than strings. The method then posts the result to UpdateIncident and returns
        /// whether the status code was a success.
        /// </summary>
        async Task<bool> SendReportAsync(StatementDataDb item)
        {
            // Every stored answer value is a string, including the ones that hold JSON arrays.
            var itemDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(item.AnswersData);

            // IDs of images already uploaded for this statement. Zeros can be present, because the
            // media step records 0 for vehicle photos whose upload returned 0.
            var uploadedImagesList = JsonConvert.DeserializeObject<List<int>>(item.ImageIdListString);

            var httpClient = WebServices.WebServices.Client;

            var url = "UpdateIncident?";

            var newDictionary = new Dictionary<string, object>();
            // Copied into an object-valued dictionary so later steps can swap string values for
            // lists and dictionaries.
            foreach (KeyValuePair<string, string> entry in itemDictionary)
            {
                newDictionary.Add(entry.Key, entry.Value);
            }
            if (item.IsEmergencyMode)
                newDictionary.Add("IsEmergency", "True");

            // Any stored materials answer is dropped and replaced only when MaterialsDataList has
            // content.
            if (newDictionary.ContainsKey(StatementProperties.StatementMaterials))
            {
                newDictionary.Remove(StatementProperties.StatementMaterials);
            }

            if (!string.IsNullOrEmpty(item.MaterialsDataList))
            {
                var materialsList = JsonConvert.DeserializeObject<List<StatementMaterialViewModel>>(item.MaterialsDataList);
                newDictionary.Add(StatementProperties.StatementMaterials, materialsList);
            }

            // The stored value is JSON text such as "[1,4]", parsed into a list of ints so it is
            // sent as an array.
            if (newDictionary.ContainsKey(StatementProperties.InvolvedWorkingSituations))
            {
                var involvedWorkingSituationsString = newDictionary[StatementProperties.InvolvedWorkingSituations].ToString();                                           
                newDictionary[StatementProperties.InvolvedWorkingSituations] = JsonConvert.DeserializeObject<List<int>>(involvedWorkingSituationsString);
            }

            if (newDictionary.ContainsKey(StatementProperties.ContributionOptions))
            {
                var involvedContribruionString = newDictionary[StatementProperties.ContributionOptions].ToString();
                newDictionary[StatementProperties.ContributionOptions] = JsonConvert.DeserializeObject<List<int>>(involvedContribruionString);
            }

            // Every injury value must parse as a bool. For example, {"Head":"true"} becomes
            // BodyParts {"Head": true}. Any other text makes bool.Parse throw, and the throw
            // leaves this method.
            if (item.InjuriesData != null)
            {
                var injuryDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(item.InjuriesData);

                var newInjuriesDictionary = new Dictionary<string, bool>();

                foreach (var val in injuryDictionary)
                {
                    newInjuriesDictionary.Add(val.Key, bool.Parse(val.Value));
                }

                newDictionary.Add("BodyParts", newInjuriesDictionary);
            }

            // The stored answer is always discarded. The ID from the item, set by the audio
            // upload, is added back only when it is non-zero, together with its duration.
            newDictionary.Remove("AudioId");

            if (item.AudioId != 0)
            {
                newDictionary.Add("AudioId", item.AudioId);
                newDictionary.Add("AudioDuration", item.AudioDuration);
            }

            // Zero IDs are filtered out. For example, [12, 0, 7] is sent as ImageIds [12, 7].
            if (uploadedImagesList.Count > 0)
            {
                var imagesIds = new List<int>(
                uploadedImagesList.Where(imageId => imageId != 0));

                newDictionary.Add("ImageIds", imagesIds);
            }

            try
            {
                var witnesses = newDictionary.Where(s => s.Key == StatementProperties.WitnessPass.StatementWitnesses).FirstOrDefault();

                if (!witnesses.Equals(this.Equals(null)) && witnesses.Key != null)
                {
                    newDictionary.Remove(witnesses.Key);
                    // The witnesses answer is JSON text, parsed into the witness property objects
                    // before being added back under the same key.
                    var witnessesData = JsonConvert.DeserializeObject<List<SafetyProduct.Legacy.ViewModels.StatementWitnessesProperties>>(witnesses.Value.ToString());
                    newDictionary.Add(StatementProperties.WitnessPass.StatementWitnesses, witnessesData);
                }

                // Each vehicle's Answers, including the photo IDs written during the media upload,
                // becomes one entry of StatementMotorVehicles.
                List<Dictionary<string, string>> vehicles = _vehicleDataList.Select(v => v.Answers).ToList();

                var sendData = new List<Dictionary<string, object>>();

                for (int i = 0; i < vehicles.Count; i++)
                {
                    // Copied into an object-valued dictionary so the trailer entry can hold a
                    // sequence of IDs instead of a string.
                    var tempMV = ((IEnumerable<KeyValuePair<string, string>>)vehicles[i]).ToDictionary(k => k.Key, k => (object)k.Value);

                    tempMV.Remove(StatementProperties.MotorVehicleStatementProperties.TrailerImages);

                    // Trailer photos uploaded in this run are matched to a vehicle by MVIndex
                    // equal to its position i. Only photos with a positive ID are then listed.
                    _vehicleDataList[i].TrailerPhotoURLs.AddRange(_unuploadedTrailerImagesList.Where(image => image.MVIndex == i));

                    var addedTrailers = _vehicleDataList[i].TrailerPhotoURLs.Where(trailer => trailer.ID > 0).Select(trailer => trailer.ID);
                    tempMV.Add(StatementProperties.MotorVehicleStatementProperties.TrailerImages, addedTrailers);

                    sendData.Add(tempMV);
                }

                if (newDictionary.ContainsKey("StatementMotorVehicles"))
                    newDictionary.Remove("StatementMotorVehicles");

                // Replaces any stored StatementMotorVehicles value with the rebuilt list.
                newDictionary.Add("StatementMotorVehicles", sendData);
            }

            catch (Exception)
            {
                // If building the vehicle entries throws, the plain Answers dictionaries are sent
                // instead, without the trailer ID lists.
                var val = _vehicleDataList.Select(v => v.Answers).ToList();

                if (newDictionary.ContainsKey("StatementMotorVehicles"))
                    newDictionary.Remove("StatementMotorVehicles");

                newDictionary.Add("StatementMotorVehicles", val);
            }

            // Like the other list answers, observation tags are stored as JSON text and parsed
            // into ints. A missing key or null value leaves the dictionary unchanged.
            var observationTags = newDictionary.Where(s => s.Key == StatementProperties.CompanyTag.ObservationTags).FirstOrDefault();
            if (observationTags.Key != null && observationTags.Value != null)
            {
                newDictionary.Remove(observationTags.Key);
                var observationTagString = JsonConvert.DeserializeObject<List<int>>(observationTags.Value.ToString());
                newDictionary.Add(StatementProperties.CompanyTag.ObservationTags, observationTagString);
            }

            // Must run after the vehicle step. It reads the scratch photo lists and then replaces
            // them, so SendReportAsync cannot use them afterwards.
            AddCommonValuesForUpdateIncident(newDictionary, item);

            var content = new JsonContent(newDictionary);

            var sendResponse = await httpClient.PostAsync(url, content).ConfigureAwait(false);

            // Only the status is checked; the response body is not read.
            return sendResponse.IsSuccessStatusCode;
        }

        /// <summary>
        /// Overwrites the fields that must come from the stored item rather than from the answers.
        /// It also adds the image ID lists for CAPA and citation photos, merging the IDs uploaded
        /// earlier with those uploaded in this run.
        /// </summary>
        void AddCommonValuesForUpdateIncident(Dictionary<string, object> dict, StatementDataDb item)
        {
            // Added only when the answers do not already hold a facility ID. int.Parse throws on
            // non-numeric text.
            if (!string.IsNullOrEmpty(item.FacilityId) && !dict.ContainsKey(StatementProperties.FacilityId))
            {
                dict.Add(StatementProperties.FacilityId, int.Parse(item.FacilityId));
            }
            if (dict.ContainsKey(StatementProperties.IsIncognito))
            {
                dict.Remove(StatementProperties.IsIncognito);
            }
            dict.Add(StatementProperties.IsIncognito, item.IsIncognito);

            if (dict.ContainsKey(StatementProperties.FacilitiesLocationId))
            {
                dict.Remove(StatementProperties.FacilitiesLocationId);
            }

            dict.Add(StatementProperties.FacilitiesLocationId, item.FacilitiesLocationId);

            if (dict.ContainsKey(StatementProperties.Type))
            {
                dict.Remove(StatementProperties.Type);
            }

            // A stored report type of 4 is sent as 1. The item's own property is changed too.
            if (item.CurrentReportType == 4)
            {
                item.CurrentReportType = 1;
            }

            dict.Add(StatementProperties.Type, item.CurrentReportType);

            // An existing draft ID in the answers is replaced only when the item carries a
            // non-zero one. Otherwise the answers' value, if any, is kept.
            if (dict.ContainsKey(StatementProperties.ReportDraftId) && item.ReportDraftId != 0)
            {
                dict.Remove(StatementProperties.ReportDraftId);
            }

            if (item.ReportDraftId != 0)
            {
                dict.Add(StatementProperties.ReportDraftId, item.ReportDraftId);
            }

            if (dict.ContainsKey(StatementProperties.PreventativeActionImagesIds))
            {
                dict.Remove(StatementProperties.PreventativeActionImagesIds);
            }

            // Photos recorded as uploaded on the item are merged with the ones uploaded in this
            // run. A null column becomes an empty string, which deserializes to null, and then to
            // an empty list.
            List<PhotoData> uploadedCapaPhotos = JsonConvert.DeserializeObject<List<PhotoData>>(item.UploadedCAPAPhotos ?? string.Empty) ?? new List<PhotoData>();
            _unuploadedCapaImagesList?.AddRange(uploadedCapaPhotos);
            // The value is a lazy Where/Select over the list object the field points to now. It is
            // enumerated later, when the dictionary is serialized. Photos with ID 0 are left out.
            dict.Add(StatementProperties.PreventativeActionImagesIds, _unuploadedCapaImagesList?
                .Where(img => img != null && img.ID != 0)
                .Select(image => image.ID));

            if (dict.ContainsKey(StatementProperties.Citation.CompanyCitationImageIds))
            {
                dict.Remove(StatementProperties.Citation.CompanyCitationImageIds);
            }

            // Employee citation photos are sent as company citation image IDs.
            List<PhotoData> uploadedCompanyCitationPhotos = JsonConvert.DeserializeObject<List<PhotoData>>(item.UploadedCompanyCitationPhotos ?? string.Empty) ?? new List<PhotoData>();
			_unuploadedEmployeeCitationImagesList?.AddRange(uploadedCompanyCitationPhotos);
            dict.Add(StatementProperties.Citation.CompanyCitationImageIds, _unuploadedEmployeeCitationImagesList?
				.Where(img => img != null && img.ID != 0)
				.Select(image => image.ID));

            if (dict.ContainsKey(StatementProperties.Citation.DriverCitationImageIds))
            {
                dict.Remove(StatementProperties.Citation.DriverCitationImageIds);
            }

            // Third-party citation photos are sent as driver citation image IDs.
            List<PhotoData> uploaded3PartyCitationPhotos = JsonConvert.DeserializeObject<List<PhotoData>>(item.UploadedDriverCitationPhotos ?? string.Empty) ?? new List<PhotoData>();
			_unuploaded3PartyCitationImagesList?.AddRange(uploaded3PartyCitationPhotos);
            dict.Add(StatementProperties.Citation.DriverCitationImageIds, _unuploaded3PartyCitationImagesList?
				.Where(img => img != null && img.ID != 0)
				.Select(image => image.ID));
            
            // The fields are given new lists rather than cleared. The lazy sequences already in
            // the dictionary therefore still read the filled lists when JsonContent serializes
            // them.
            _unuploadedCapaImagesList = new List<PhotoData>();
            _unuploaded3PartyCitationImagesList = new List<PhotoData>();
            _unuploadedEmployeeCitationImagesList = new List<PhotoData>();

            _unuploadedTrailerImagesList = new List<PhotoData>();
            _vehicleDataList = new List<MotorVehicleStatementDataModel>();
        }

        /// <summary>
        /// Uploads each pending photo and the pending audio, recording IDs on the item or in the
        /// scratch lists, and saves progress to the store after every photo. Any exception makes it
        /// return false, and the statement is not sent in that run.
        /// </summary>
        async Task<bool> FinishEndSessionMediaUploadAsync(StatementDataDb item)
        {
            try
            {
                if (item.UnuploadedImageUrisList != null)
                {
                    // The same list that SendReportAsync reads later. New untyped photo IDs are
                    // appended here.
                    var uploadedImagesList = JsonConvert.DeserializeObject<List<int>>(item.ImageIdListString);

                    var unuploadedPhotosList = JsonConvert.DeserializeObject<List<PhotoData>>(item.UnuploadedImageUrisList);

                    // Keeps the first photo for each ImageURI. For example, entries with URIs a, a
                    // and b lead to two uploads.
                    var uniqueImages = unuploadedPhotosList
                        .GroupBy(p => p.ImageURI)
                        .Select(g => g.FirstOrDefault())
                        .ToList();

                    // A separate copy, so removing uploaded photos does not disturb the loop over
                    // uniqueImages.
                    var leftoverImages = uniqueImages.ToList();

                    foreach (var photo in uniqueImages)
                    {
                        var responseId = await UploadImageAsync(photo);

                        // CAPA, citation and trailer photos keep their returned ID, even when it
                        // is 0, and go into the matching scratch list. The ID filter is applied
                        // later.
                        if (photo?.ImageDataType == ImageDataType.CAPAImage)
                        {
                            photo.ID = responseId;
                            _unuploadedCapaImagesList.Add(photo);
                        }

                        else if (photo?.ImageDataType == ImageDataType.DidThirdPartyReciveACitation)
                        {
                            photo.ID = responseId;
                            _unuploaded3PartyCitationImagesList.Add(photo);
                        }

                        else if (photo?.ImageDataType == ImageDataType.DidEmployeeReciveACitation)
                        {
                            photo.ID = responseId;
                            _unuploadedEmployeeCitationImagesList.Add(photo);
                        }

                        else if (photo?.ImageDataType == ImageDataType.TrailerImages)
                        {
                            photo.ID = responseId;
                            _unuploadedTrailerImagesList.Add(photo);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfLeftVehicle && responseId != 0)
                        {
                            // Dictionary.Add throws on an existing key, so both entries are
                            // removed before the new ID and description are added. A vehicle photo
                            // with response ID 0 skips every vehicle branch and lands in the final
                            // else, which records a 0 that SendReportAsync filters out.
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.LeftSideImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.LeftSideDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.LeftSideImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.LeftSideDescription, photo.ImageDescription);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfRightVehicle && responseId != 0)
                        {
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.RightSideImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.RightSideDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.RightSideImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.RightSideDescription, photo.ImageDescription);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfBackVehicle && responseId != 0)
                        {
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.BackImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.BackDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.BackImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.BackDescription, photo.ImageDescription);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfFrontVehicle && responseId != 0)
                        {
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.FrontImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.FrontDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.FrontImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.FrontDescription, photo.ImageDescription);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfInsurance && responseId != 0)
                        {
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.InsuranceImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.InsuranceDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.InsuranceImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.InsuranceDescription, photo.ImageDescription);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfInsuranceBack && responseId != 0)
                        {
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.InsuranceBackImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.InsuranceBackDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.InsuranceBackImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.InsuranceBackDescription, photo.ImageDescription);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfDriversLicence && responseId != 0)
                        {
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.DriverLicenseImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.DriverLicenseDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.DriverLicenseImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.DriverLicenseDescription, photo.ImageDescription);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfDriversLicenceBack && responseId != 0)
                        {
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.DriverLicenseBackImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.DriverLicenseBackDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.DriverLicenseBackImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.DriverLicenseBackDescription, photo.ImageDescription);
                        }

                        else if (photo?.ImageDataType == ImageDataType.PhotoOfVin && responseId != 0)
                        {
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.VinImageId);
                            _vehicleDataList[photo.MVIndex].Answers.Remove(StatementProperties.MotorVehicleStatementProperties.VinDescription);
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.VinImageId, responseId.ToString());
                            _vehicleDataList[photo.MVIndex].Answers.Add(StatementProperties.MotorVehicleStatementProperties.VinDescription, photo.ImageDescription);
                        }

                        else
                        {
                            // Photos of any other type are general statement images and are added
                            // to ImageIdListString.
                            uploadedImagesList.Add(responseId); 
                        }
						// A failure while deleting the local file is ignored, so it never stops
						// the upload.
						try
						{
                            DependencyService.Get<IFileHandler>().DeleteFile(photo.ImageURI);
                        }
                        catch { }
                        
                        // Saving after each photo means a later exception leaves only the photos
                        // not yet uploaded in UnuploadedImageUrisList for the next run.
                        item.ImageIdListString = JsonConvert.SerializeObject(uploadedImagesList);
                        leftoverImages.Remove(photo);
                        item.UnuploadedImageUrisList = JsonConvert.SerializeObject(leftoverImages);
                        DataAccess.Instance.SaveItem(item);
                    }
                    // All photos are done, so the column is cleared and the item is not re-scanned
                    // on a later run.
                    item.UnuploadedImageUrisList = null;

                    DataAccess.Instance.SaveItem(item);
                }

                if (item.UnuploadedAudioUri != null)
                {
                    // The audio file is uploaded and then renamed locally to the returned ID.
                    var audioID = await UploadAudioAsync(item.UnuploadedAudioUri);
                    item.AudioId = audioID;

                    DependencyService.Get<IFileHandler>().RenameFile(item.UnuploadedAudioUri, audioID.ToString());

                    DataAccess.Instance.SaveItem(item);
                    item.UnuploadedAudioUri = null;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the image as base64 JSON and returns the storage key from the server as an int.
        /// </summary>
        async Task<int> UploadImageAsync(PhotoData photo)
        {
            var base64 = await ConvertToBase64Async(photo.ImageURI);
            // The png extension is used for every photo, whatever its source format.
            var mediaTypeExtetion = "png";
            var url = MakeMediaUploadUrl(mediaTypeExtetion, photo.Index);
            // The doubled braces in the format string become literal braces. With description
            // "Dent", the body is { "Description": "Dent", "Content" : "<base64>" }.
            // JsonConvert.ToString quotes and escapes the description, and base64 text needs no
            // escaping.
            string contentAsString = string.Format(" {{ {1} \"Content\" : \"{0}\" }}"
                , base64
                , !string.IsNullOrEmpty(photo.ImageDescription) ? "\"Description\": " + JsonConvert.ToString(photo.ImageDescription) + "," : "");
            return await UploadMediaForKeyAsync(url, contentAsString);
        }

        async Task<int> UploadAudioAsync(string audioURI)
        {
            // m4a on Android and aac on every other platform.
            string mediaTypeExtention = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android ? "m4a" : "aac";

            string base64;
            base64 = await ConvertToBase64Async(audioURI);

            // Audio is not part of an image list, so it is sent with image index -1.
            string url = MakeMediaUploadUrl(mediaTypeExtention, -1);

            string contentAsString = " {  \"Content\" : \"" + base64 + "\" }";
            return await UploadMediaForKeyAsync(url, contentAsString);
        }

        /// <summary>
        /// Posts through the shared WebServices client. The FileStorageKey in the JSON reply must
        /// hold an integer, otherwise int.Parse throws and the caller's catch handles it.
        /// </summary>
        static async Task<int> UploadMediaForKeyAsync(string url, string contentString)
        {
            var httpClient = WebServices.WebServices.Client;
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            var content = new StringContent(contentString, Encoding.UTF8, "application/json");

            var uploadResponse = await httpClient.PostAsync(url, content).ConfigureAwait(false);

            string saveResponse = await uploadResponse.Content.ReadAsStringAsync();
            var saveObj = JsonConvert.DeserializeObject<SaveFileResponse>(saveResponse);
            int responseId = int.Parse(saveObj.FileStorageKey);

            return responseId;
        }

        /// <summary>
        /// For example, ("png", 2) gives "savefile?type=png&amp;imageIndex=2", relative to the
        /// client's base address.
        /// </summary>
        string MakeMediaUploadUrl(string mediaType, int index)
        {
            return string.Format("savefile?type={0}&imageIndex={1}", mediaType, index);
        }

        /// <summary>
        /// The file is read and encoded on a thread-pool thread, so large files do not block the
        /// caller.
        /// </summary>
        async Task<string> ConvertToBase64Async(string fileURI)
        {
            return await Task.Run(() =>
            {
                var fileHandler = DependencyService.Get<IFileHandler>();
                var imageBytes = fileHandler.GetBytesOfFile(fileURI);
                return Convert.ToBase64String(imageBytes);
            });
        }

        /// <summary>
        /// Sends each stored audit after uploading its images, asset photos and signatures. A
        /// rejected audit stays stored with its UnsuccessCounter raised.
        /// </summary>
        async Task ExecuteAuditionsUploadAsync()
        {
            ReloadSavedListFormsPageAsync();

            await Task.Delay(1000);
            var items = DataAccess.Instance.GetItems<AuditionOfflineDataDb>();

            // Must run before the loop. It deletes older rows for the same InstanceID and removes
            // them from this list.
            RemoveMultipleEdits(items);

            foreach (var item in items)
            {
                var auditForm = JsonConvert.DeserializeObject<AuditForm>(item.AuditForm);
                // The row's CreatedDate is used instead of the value in the form JSON.
                // EnqueueAudition carries that date over from the first save.
                auditForm.CreatedDate = item.CreatedDate;
                var questions = JsonConvert.DeserializeObject<List<AuditQuestion>>(item.AuditQuestionsList);
                var failResults = JsonConvert.DeserializeObject<List<AuditFailResult>>(item.FailResultsList);
                var scoreResults = JsonConvert.DeserializeObject<List<ScoreItemFullModel>>(item.ScoreResultsList);

                foreach (var failResult in failResults)
                {
                    // Images that were never uploaded for each failed item are uploaded, and their
                    // new IDs are appended to PhotoIDs.
                    var failImgs = await FinishAuditImageUploadAsync(failResult.UnuploadedImageList);

                    if (failResult.PhotoIDs == null)
                    {
                        failResult.PhotoIDs = new List<long>();
                    }

                    failResult.PhotoIDs.AddRange(failImgs);
                    failResult.UnuploadedImageList.Clear();
                }

                await _photoHelperService.UploadImageListPhotosAsync(questions);

                // Audit photos queued with EnqueueAuditPhoto for this instance. They are deleted
                // from the store as they upload.
                var offlineImages = DataAccess.Instance.GetItems<AuditPhotoDataOffline>(t => t.AuditInstanceID == auditForm.InstanceID);

                var auditImages = await FinishAuditImageUploadAsync(offlineImages);

                // A temporary instance ID is sent as 0.
                if (auditForm.IsTempInstanceID)
                {
                    auditForm.InstanceID = 0;
                    auditForm.IsTempInstanceID = false;
                }

                // The form is sent with ActiveFormId as its ID.
                auditForm.ID = auditForm.ActiveFormId;
                auditForm.ImageIDs.AddRange(auditImages);

                if (questions.Any(x => x.AssetModels != null))
                {
                    await UploadMultiAssetImagesAsync(questions);
                }

                await UploadSignaturesAsync(questions);

                ResponseObject response;

                // Completed audits are submitted; others are saved as drafts on the server.
                if (item.IsCompleted)
                {
                    response = await WebServices.WebServices.SubmitAuditFormAsync(auditForm, questions, failResults, scoreResults);
                }
                else
                {
                    response = await WebServices.WebServices.SaveAuditFormAsync(auditForm, questions, failResults, scoreResults);
                }

                if (response.IsSuccessful)
                {
                    OnItemSent?.Invoke(this, new OfflineQueueEventArgs()
                    {
                        CurrentQueueCount = DataAccess.Instance.GetItemCount<StatementDataDb>()
                                            + DataAccess.Instance.GetItemCount<AuditionOfflineDataDb>(),
                    });
                    // Removed only on success, so a rejected audit is tried again on the next run.
                    DataAccess.Instance.DeleteItem(item);
                }
                else
                {
                    item.UnsuccessCounter++;
                    ShowAlertToast(string.Format(LocalizationStrings.UnsuccesUploadedFormInBackground, auditForm.ID, response.ErrorMessage));
                    DataAccess.Instance.SaveItem(item);
                }

                // The current user's saved audit state is cleared after every item, whether the
                // send succeeded or failed.
                ClearedSavedLocallyFormState();
            }
            // Runs once after all audits: temporary saved audits are deleted and the company audit
            // form data is fetched again.
            ClearTemporarySavedForms();
        }

        /// <summary>
        /// Uploads the question signature and each personnel in and out signature, and stores the
        /// returned IDs on the signature objects.
        /// </summary>
        async Task UploadSignaturesAsync(List<AuditQuestion> questions)
        {
            foreach (var question in questions)
            {
                var qSignature = question.Signature;
                var qPersonnerAssigments = question.PersonnelAssignments;

                if (qSignature != null)
                {
                    qSignature.Id = await WebServices.WebServices.UploadSignatureAsync(question.Signature.Content);
                }

                if (qPersonnerAssigments != null)
                {
                    foreach (var qPersonnel in qPersonnerAssigments)
                    {
                        if (qPersonnel.Signature != null)
                        {
                            qPersonnel.Signature.Id = await WebServices.WebServices.UploadSignatureAsync(qPersonnel.Signature.Content);
                        }

                        if (qPersonnel.OutSignature != null)
                        {
                            qPersonnel.OutSignature.Id = await WebServices.WebServices.UploadSignatureAsync(qPersonnel.OutSignature.Content);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uploads each asset's damaged, bill-of-lading, damaged-pallet and non-conforming-pallet
        /// images. The returned IDs are stored on the image objects and copied into the asset's ID
        /// fields.
        /// </summary>
        async Task UploadMultiAssetImagesAsync(List<AuditQuestion> questions)
        {
            foreach (var question in questions)
            {
                if (question.AssetModels != null)
                {
                    foreach (var asset in question.AssetModels)
                    {
                        if (asset.DamagedImages != null && asset.DamagedImages.Any())
                        {
                            foreach (var image in asset.DamagedImages)
                            {
                                var id = await WebServices.WebServices.UploadMultiAssetImageAsync(image.ImageURL, image.Description);
                                image.Id = Convert.ToInt32(id);
                            }
                            // The ID list is rebuilt from the images after they are uploaded, in
                            // the same order.
                            asset.DamagedImageIds = asset.DamagedImages.Select(x => x.Id).ToList();
                        }


                        if (asset.BoLImage != null)
                        {
                            var id = await WebServices.WebServices.UploadMultiAssetImageAsync(asset.BoLImage.ImageURL, asset.BoLImage.Description);
                            asset.BoLImage.Id = Convert.ToInt32(id);
                            asset.BoLImageId = asset.BoLImage.Id;
                        }

                        if (asset.DamagedPalletImage != null)
                        {
                            var id = await WebServices.WebServices.UploadMultiAssetImageAsync(asset.DamagedPalletImage.ImageURL, asset.DamagedPalletImage.Description);
                            asset.DamagedPalletImage.Id = Convert.ToInt32(id);
                            asset.DamagedPalletImageId = asset.DamagedPalletImage.Id;
                        }

                        if (asset.NonConformingPallet != null)
                        {
                            var id = await WebServices.WebServices.UploadMultiAssetImageAsync(asset.NonConformingPallet.ImageURL, asset.NonConformingPallet.Description);
                            asset.NonConformingPallet.Id = Convert.ToInt32(id);
                            asset.NonConformingPalletId = asset.NonConformingPallet.Id;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only when there is a network connection and the visible page is bound to
        /// AuditSavedListPageViewModel. In that case the current audit form is cleared and the
        /// saved forms are reloaded.
        /// </summary>
        async Task ReloadSavedListFormsPageAsync()
        {
            if (WebServices.WebServices.HasNetworkConnection())
            {
                var currentPage = Prism.Common.PageUtilities.GetCurrentPage(Xamarin.Forms.Application.Current.MainPage);

                if (currentPage?.BindingContext is AuditSavedListPageViewModel)
                {
                    _currentUserState.CurrentAuditForm = null;
                    await (currentPage?.BindingContext as AuditSavedListPageViewModel).GetSavedAuditForms(true);
                }
            }
        }

        void ClearTemporarySavedForms()
        {
            AuditFormRepository.SharedInstance.DeleteTemporarySavedAudits();
            _getAllDataService.GetAllAuditFormsCompanyDataAsync();
        }

        void ClearedSavedLocallyFormState()
        {
            _currentUserState.CurrentAuditForm = null;
            _currentUserState.ClearSavedAudit();
        }

        /// <summary>
        /// Shows a red toast with white text at the top of the screen for four seconds.
        /// </summary>
        void ShowAlertToast(string message)
        {
            var toastConfig = new ToastConfig(message)
            {
                BackgroundColor = Color.Red.ToSystemColor(),
                Duration = TimeSpan.FromSeconds(4),
                MessageTextColor = Color.White.ToSystemColor(),
                Position = ToastPosition.Top
            };
            UserDialogs.Instance.Toast(toastConfig);
        }

        /// <summary>
        /// Uploads each photo with an empty second argument and returns the IDs in input order.
        /// Offline audit photo rows are deleted as soon as their upload returns.
        /// </summary>
        async Task<List<long>> FinishAuditImageUploadAsync(IEnumerable<PhotoData> unuploadedPhotoData)
        {
            var result = new List<long>();

            foreach (var img in unuploadedPhotoData)
            {
                var photoId = await WebServices.WebServices.UploadAuditImageAsync(img, "");

                if (img is AuditPhotoDataOffline)
                {
                    DataAccess.Instance.DeleteItem(img);
                }

                result.Add(photoId);
            }

            return result;
        }

        /// <summary>
        /// Groups rows by InstanceID and keeps only the one with the highest ID. For example, IDs 3
        /// and 7 with InstanceID 10 and ID 5 with InstanceID 12 leave 7 and 5. Row 3 is deleted
        /// from the store and from the list.
        /// </summary>
        void RemoveMultipleEdits(List<AuditionOfflineDataDb> items)
        {
            var itemsGroups = items.GroupBy(i => i.InstanceID);

            foreach (var group in itemsGroups)
            {
                var lastItemId = group.Max(p => p.ID);
                var lastItem = group.First(i => i.ID == lastItemId);

                foreach (var i in items.Where(i => i.InstanceID == lastItem.InstanceID && i.ID != lastItemId))
                {
                    DataAccess.Instance.DeleteItem(i);
                }

                //removing from collection for some reason forms are uploading again
                items.RemoveAll(i => i.InstanceID == lastItem.InstanceID && i.ID != lastItemId);
            }
        }
    }

}
