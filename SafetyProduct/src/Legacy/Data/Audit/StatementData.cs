/*
 * Holds the in-memory answers, photos, audio, vehicle entries and material entries of a statement
 * being filled in, and converts them into two database models. ToDatabaseModel and
 * ToSavedStateDatabaseModel turn each list or dictionary into JSON text with Json.NET. They also
 * read report-wide values such as audio and photo data from ReportData.SharedInstance, so those
 * values must be set there before either conversion runs. MotorVehicleStatementDataModel is the
 * per-vehicle entry held in the vehicle fields. Clear resets a statement for reuse, and Copy
 * duplicates only part of it.
 */
using Newtonsoft.Json;
using SafetyProduct.Data.Local.OfflineQueue;
using SafetyProduct.Data.Offline_Queue;
using SafetyProduct.Models.Draft;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class MotorVehicleStatementDataModel
    {
        /// <summary>
        /// The constructor creates all three collections, so photos and answers can be added
        /// without null checks, though the setters can still replace them with null.
        /// </summary>
        public MotorVehicleStatementDataModel()
        {
            PhotoURLs = new Dictionary<string, PhotoData>();
            TrailerPhotoURLs = new List<PhotoData>();
            Answers = new Dictionary<string, string>();
        }
        public string Name { get; set; }
        public int OrderNumber { get; set; }
        public Dictionary<string, PhotoData> PhotoURLs { get; set; }
        public List<PhotoData> TrailerPhotoURLs { get; set; }
        public Dictionary<string, string> Answers { get; set; }
        /// <summary>
        /// JsonIgnore keeps the delete and edit commands out of the JSON produced when
        /// VehicleDataList or CurrentVehicleData is serialized.
        /// </summary>
        [JsonIgnore]
        Command _deleteCommand;
        [JsonIgnore]
        public Command DeleteCommand { get => _deleteCommand; set => _deleteCommand = value; }
        [JsonIgnore]
        Command _editCommand;
        [JsonIgnore]
        public Command EditCommand { get => _editCommand; set => _editCommand = value; }
    }

    public class StatementData
    {
        /// <summary>
        /// Answers is created here and the other collections by their initializers;
        /// CurrentVehicleData starts null.
        /// </summary>
        public StatementData()
        {
            Answers = new Dictionary<string, string>();
        }
        public string IncidentId { get; set; }
        public string StatementId { get; set; }
        public string FacilityId { get; set; }
        public Dictionary<string, string> Answers { get; set; }
        public List<int> ImageIds { get; set; } = new List<int>();
        public List<PhotoData> UnuploadedImageData { get; set; } = new List<PhotoData>();
        public List<PhotoData> AllImageData { get; set; } = new List<PhotoData>();
        public MotorVehicleStatementDataModel CurrentVehicleData { get; set; }
        public List<MotorVehicleStatementDataModel> VehicleDataList { get; set; } = new List<MotorVehicleStatementDataModel>();
        public List<StatementMaterialViewModel> MaterialsDataList { get; set; } = new List<StatementMaterialViewModel>();
        public List<int> InvolvedWorkingSituationOption { get; set; } = new List<int>();
        public string InvolvedWorkingSituationOther { get; set; }
        public List<int> ContributionOptions { get; set; } = new List<int>();
        public string ContributionOfOther { get; set; }
        public string HazMatCountry { get; set; }
        public string HazMatNearestCity { get; set; }
        public int AudioId { get; set; }
        public decimal? AudioDuration { get; set; }
        public string UnuploadedAudioUri { get; set; }
        /// <summary>
        /// Answers is copied entry by entry into a new dictionary, so later edits to either
        /// dictionary don't reach the other. ToList gives new lists that hold the same vehicle and
        /// material objects, so editing an item is seen through both. Image, audio,
        /// working-situation, contribution and HazMat fields are not copied and keep their
        /// defaults.
        /// </summary>
        public StatementData Copy()
        {
            var copy = new StatementData();
            foreach (var entry in Answers)
            {
                copy.Answers.Add(entry.Key, entry.Value);
            }
            copy.FacilityId = FacilityId;
            copy.IncidentId = IncidentId;
            copy.StatementId = StatementId;
            copy.VehicleDataList = VehicleDataList.ToList();
            copy.MaterialsDataList = MaterialsDataList.ToList();
            return copy;
        }

        /// <summary>
        /// A null AudioDuration is written as 0. Collections become JSON text, so ImageIds [3, 7]
        /// becomes "[3,7]". The audio Base64, draft id and CAPA and citation photo lists come from
        /// ReportData.SharedInstance, not from this object. CurrentVehicleData, AllImageData and
        /// the working-situation and contribution fields are left out.
        /// </summary>
        public StatementDataDb ToDatabaseModel()
        {
            return new StatementDataDb
            {
                IncidentId = IncidentId,
                StatementId = StatementId,
                FacilityId = FacilityId,
                AudioDuration = AudioDuration != null ? AudioDuration.Value : 0,
                AudioId = AudioId,
                ImageIdListString = JsonConvert.SerializeObject(ImageIds),
                UnuploadedAudioUri = UnuploadedAudioUri,
                UnuploadedImageUrisList = JsonConvert.SerializeObject(UnuploadedImageData),
                AnswersData = JsonConvert.SerializeObject(Answers),
                VehicleDataList = JsonConvert.SerializeObject(VehicleDataList),
                AudioRecordingBase64 = ReportData.SharedInstance.AudioRecordingBase64,
                ReportDraftId = ReportData.SharedInstance.ReportDraftId,
                MaterialsDataList = JsonConvert.SerializeObject(MaterialsDataList),
                UploadedCAPAPhotos = JsonConvert.SerializeObject(ReportData.SharedInstance.CAPAPhotoURLs),
                UploadedCompanyCitationPhotos = JsonConvert.SerializeObject(ReportData.SharedInstance.EmployeeCitationURLs),
                UploadedDriverCitationPhotos = JsonConvert.SerializeObject(ReportData.SharedInstance.ThirdPartyCitationURLs)
            };
        }

        /// <summary>
        /// Builds the fuller saved-state model. Unlike ToDatabaseModel, it includes
        /// CurrentVehicleData, AllImageData, and the working-situation and contribution choices. It
        /// also reads more shared ReportData fields, such as the selected facility, injury areas,
        /// photos and the emergency and incognito flags.
        /// </summary>
        public StatementSavedStateDataDb ToSavedStateDatabaseModel(int reportType)
        {
            // A report type of 4 is saved as 1 and other values pass through unchanged; passing 4
            // stores CurrentReportType 1, and passing 2 stores 2.
            if (reportType == 4)
                reportType = 1;
            var savedStateData = new StatementSavedStateDataDb
            {
                IncidentId = IncidentId,
                StatementId = StatementId,
                FacilityId = FacilityId,
                AudioId = AudioId,
                ImageIdList = JsonConvert.SerializeObject(ImageIds),
                UnuploadedAudioUri = UnuploadedAudioUri,
                UnuploadedImageData = JsonConvert.SerializeObject(UnuploadedImageData),
                AnswersData = JsonConvert.SerializeObject(Answers),
                CurrentVehicleData = JsonConvert.SerializeObject(CurrentVehicleData),
                VehicleDataList = JsonConvert.SerializeObject(VehicleDataList),
                CurrentReportType = reportType,
                AllImageData = JsonConvert.SerializeObject(AllImageData),
                AudioRecordingFilepath = ReportData.SharedInstance.AudioRecordingFilepath,
                SelectedFacilityId = ReportData.SharedInstance.SelectedFacilityId,
                PhotoURLs = JsonConvert.SerializeObject(ReportData.SharedInstance.PhotoURLs),
                SelectedInjuryAreas = JsonConvert.SerializeObject(ReportData.SharedInstance.SelectedInjuryAreas),
                IsEmergencyMode = ReportData.SharedInstance.EmergencyMode,
                IsIncognito = ReportData.SharedInstance.IncognitoMode,
                AudioRecordingBase64 = ReportData.SharedInstance.AudioRecordingBase64,
                ReportDraftId = ReportData.SharedInstance.ReportDraftId,
                MaterialsDataList = JsonConvert.SerializeObject(MaterialsDataList),
                AudioType = ReportData.SharedInstance.AudioRecordingType,
                FacilitiesLocationId = ReportData.SharedInstance.FacilitiesLocationId,
                CAPAPhotoURLs = JsonConvert.SerializeObject(ReportData.SharedInstance.CAPAPhotoURLs),
                ThirdPartyCitationURLs = JsonConvert.SerializeObject(ReportData.SharedInstance.ThirdPartyCitationURLs),
                EmployeeCitationURLs = JsonConvert.SerializeObject(ReportData.SharedInstance.EmployeeCitationURLs),
                InvolvedWorkingSituationOption = JsonConvert.SerializeObject(InvolvedWorkingSituationOption),
                InvolvedWorkingSituationOther = InvolvedWorkingSituationOther,
                ContributionOptions = JsonConvert.SerializeObject(ContributionOptions),
                ContributionOfOther = ContributionOfOther
            };
            // AudioDuration is assigned only when it has a value, so a null duration leaves that
            // property unassigned here instead of writing 0 as ToDatabaseModel does.
            if (AudioDuration != null)
                savedStateData.AudioDuration = AudioDuration.Value;
            return savedStateData;
        }

        /// <summary>
        /// Collections are replaced with new instances rather than emptied, so any list or
        /// dictionary reference taken earlier keeps its contents. AllImageData,
        /// InvolvedWorkingSituationOther, ContributionOfOther and the HazMat fields are not reset.
        /// </summary>
        public void Clear()
        {
            UnuploadedImageData = new List<PhotoData>();
            UnuploadedAudioUri = null;
            IncidentId = null;
            StatementId = null;
            FacilityId = null;
            Answers = new Dictionary<string, string>();
            AudioId = 0;
            AudioDuration = null;
            ImageIds = new List<int>();
            VehicleDataList = new List<MotorVehicleStatementDataModel>();
            MaterialsDataList = new List<StatementMaterialViewModel>();
            CurrentVehicleData = null;
            InvolvedWorkingSituationOption = new List<int>();
            ContributionOptions = new List<int>();
        }
    }

    /// <summary>
    /// String keys exposed as static readonly fields; each value equals its own field name.
    /// </summary>
    public static class StatementFileProperties
    {
        public static readonly string AudioUrl = "AudioUrl";
        public static readonly string ImageUrls = "ImageUrls";
        public static readonly string ImageDescription = "ImageDescription";
        public static readonly string InjurySelection = "InjurySelection";
    }
}
