/*
 * Persists an in-progress statement as a single SQLite row whose list and object fields are held
 * as JSON text, and turns that row back into a StatementData model. ToStatementDataModel
 * deserializes each stored field. It skips optional fields that are empty, the literal "null" or
 * "[]", drops photos that repeat an ImageURI, and swaps the current vehicle into the vehicle list.
 * It also writes the row's incognito and emergency flags into the shared ReportData instance, so
 * calling it changes app-wide state as well as returning a model.
 */
using SafetyProduct.Legacy.Data.Audit;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Essentials;
using SafetyProduct.Models.Draft;

namespace SafetyProduct.Data.Local.OfflineQueue
{
    public class StatementSavedStateDataDb : DataItem
    {
        /// <summary>
        /// Overrides the base identifier as an auto-incremented primary key, so SQLite assigns it
        /// on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement] public override long ID { get; set; }
        public string SelectedInjuryAreas { get; set; }
        public string PhotoURLs { get; set; }
        public string CAPAPhotoURLs { get; set; }
        public string EmployeeCitationURLs { get; set; }
        public string ThirdPartyCitationURLs { get; set; }
        public long SelectedFacilityId { get; set; }
        public int FacilitiesLocationId { get; set; }
        public string AudioRecordingFilepath { get; set; }

        public bool IsEmergencyMode { get; set; }
        public string IncidentId { get; set; }
        public string StatementId { get; set; }
        public string FacilityId { get; set; }

        /// <summary>
        /// JSON object of string keys to string values, read back as the Answers dictionary.
        /// </summary>
        public string AnswersData { get; set; }
        public string InjuriesData { get; set; }

        public int AudioId { get; set; }
        public decimal? AudioDuration { get; set; }
        public string ImageIdList { get; set; }

        public string UnuploadedAudioUri { get; set; }
        public string UnuploadedImageData { get; set; }

        public bool IsIncognito { get; set; }

        public string AllImageData { get; set; }
        public int CurrentReportType { get; set; }
        public string CurrentVehicleData { get; set; } = null;
        public string VehicleDataList { get; set; }
        public string MaterialsDataList { get; set; }
        public string AudioRecordingBase64 { get; set; }
        public long ReportDraftId { get; set; }
        public string AudioType { get; set; }
        public string InvolvedWorkingSituationOption { get; set; }
        public string InvolvedWorkingSituationOther { get; set; }
        public string ContributionOptions { get; set; }
        public string ContributionOfOther { get; set; }

        public StatementData ToStatementDataModel()
        {
            // ImageIdList is deserialized with no empty or "null" check, so it must hold a JSON
            // array of integers for this to succeed.
            var result = new StatementData
            {
                IncidentId = IncidentId,
                StatementId = StatementId,
                FacilityId = FacilityId,
                AudioId = AudioId,
                AudioDuration = AudioDuration,
                ImageIds = JsonConvert.DeserializeObject<List<int>>(ImageIdList).ToList(),
                UnuploadedAudioUri = UnuploadedAudioUri
            };

            // Optional JSON lists are skipped when empty, the text "null" or "[]", leaving the
            // model's property as StatementData sets it.
            if (!string.IsNullOrEmpty(UnuploadedImageData) && UnuploadedImageData != "null" && UnuploadedImageData != "[]")
            {
                var deserializedUnUploadedImageData = JsonConvert.DeserializeObject<List<PhotoData>>(UnuploadedImageData);
                // Keeps the first photo for each ImageURI: entries with URIs a, b, a become a, b,
                // in first-seen order.
                result.UnuploadedImageData = deserializedUnUploadedImageData.GroupBy(p => p.ImageURI)
                    .Select(g => g.FirstOrDefault()).ToList();
            }

            if (!string.IsNullOrEmpty(AllImageData) && AllImageData != "null" && AllImageData != "[]")
            {
                var alreadyDeserialized = JsonConvert.DeserializeObject<List<PhotoData>>(AllImageData);
                result.AllImageData = alreadyDeserialized.GroupBy(p => p.ImageURI)
                    .Select(g => g.FirstOrDefault()).ToList();
            }

            // Answers has no guard, and a stored "null" gives a null dictionary.
            result.Answers = JsonConvert.DeserializeObject<Dictionary<string, string>>(AnswersData);

            // Only empty is checked here; a stored "null" deserializes to a null vehicle, which
            // also turns off the replacement below.
            if (!string.IsNullOrEmpty(CurrentVehicleData))
            {
                result.CurrentVehicleData = JsonConvert.DeserializeObject<MotorVehicleStatementDataModel>(CurrentVehicleData);
            }

            if (!string.IsNullOrEmpty(VehicleDataList) && VehicleDataList != "null" && VehicleDataList != "[]")
            {
                result.VehicleDataList = JsonConvert.DeserializeObject<List<MotorVehicleStatementDataModel>>(VehicleDataList);

                // The current vehicle replaces its saved copy only while the shared report has
                // statement data loaded.
                if(ReportData.SharedInstance.CurrentStatementData != null && result.CurrentVehicleData != null)
                {
                    var statementToReWriteJSON = result.VehicleDataList?.FirstOrDefault(v => v.OrderNumber == result.CurrentVehicleData.OrderNumber);

                    if (statementToReWriteJSON != null)
                    {
                        var itemIndex = result.VehicleDataList.IndexOf(statementToReWriteJSON);

                        // Matches by OrderNumber: with order numbers 1, 2, 3 and a current vehicle
                        // numbered 2, index 1 is overwritten and the list keeps its order.
                        result.VehicleDataList[itemIndex] = result.CurrentVehicleData;
                    }
                }
            }
            if (!string.IsNullOrEmpty(MaterialsDataList) && MaterialsDataList != "null" && MaterialsDataList != "[]") { result.MaterialsDataList = JsonConvert.DeserializeObject<List<StatementMaterialViewModel>>(MaterialsDataList); }
            if (!string.IsNullOrEmpty(InvolvedWorkingSituationOption) && InvolvedWorkingSituationOption != "null" && InvolvedWorkingSituationOption != "[]") { result.InvolvedWorkingSituationOption = JsonConvert.DeserializeObject<List<int>>(InvolvedWorkingSituationOption); }
            // Free-text answers are copied only when they contain non-whitespace characters;
            // otherwise the model keeps its own value.
            if (!string.IsNullOrWhiteSpace(InvolvedWorkingSituationOther)) { result.InvolvedWorkingSituationOther = InvolvedWorkingSituationOther; }
            if (!string.IsNullOrWhiteSpace(ContributionOfOther)) { result.ContributionOfOther = ContributionOfOther; }
            if (!string.IsNullOrEmpty(ContributionOptions) && ContributionOptions != "null" && ContributionOptions != "[]") { result. ContributionOptions = JsonConvert.DeserializeObject<List<int>>(ContributionOptions); }

            // Side effect on the shared singleton: these two flags follow whichever saved state
            // was converted last.
            ReportData.SharedInstance.IncognitoMode = IsIncognito;
            ReportData.SharedInstance.EmergencyMode = IsEmergencyMode;

            return result;
        }
    }
}
