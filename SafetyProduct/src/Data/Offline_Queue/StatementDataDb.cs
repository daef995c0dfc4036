/*
 * Row model for a SQLite table of queued statements, derived from DataItem, that stores each
 * statement's nested details (answers, injuries, vehicles, materials, media lists, photos) as
 * plain string columns beside a few numeric and flag fields.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using SafetyProduct.Legacy.Data.Audit;
using Newtonsoft.Json;

namespace SafetyProduct.Data.Offline_Queue
{
    public class StatementDataDb : DataItem
    {
        public string IncidentId { get; set; }
        public string StatementId { get; set; }
        public string FacilityId { get; set; }
        public int FacilitiesLocationId { get; set; }

        /// <summary>
        /// SQLite assigns this ID on insert because of these attributes, so new rows can leave it
        /// unset.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public override long ID { get; set; }
        public string AnswersData { get; set; }
        public string InjuriesData { get; set; }

        public int AudioId { get; set; }
        /// <summary>
        /// Nullable, so a row can have no stored duration.
        /// </summary>
        public decimal? AudioDuration { get; set; }
        public string ImageIdListString { get; set; }
        public string UnuploadedAudioUri { get; set; }
        public string UnuploadedImageUrisList { get; set; }

        public bool IsEmergencyMode { get; set; }
        public bool IsIncognito { get; set; }

        public int CurrentReportType { get; set; }

        public string CurrentVehicleData { get; set; }
        public string VehicleDataList { get; set; }

        public string MaterialsDataList { get; set; }

        /// <summary>
        /// Audio can also be held inline as text here, separately from AudioId.
        /// </summary>
        public string AudioRecordingBase64 { get; set; }
        public long ReportDraftId { get; set; }

        public string UploadedCAPAPhotos { get; set; }
        public string UploadedCompanyCitationPhotos { get; set; }
        public string UploadedDriverCitationPhotos { get; set; }
    }
}
