/*
 * Holds an audit form instance that is stored as a SQLite row keyed by the JSON FormId and
 * exchanged as JSON. Its categories and image IDs are ignored by SQLite, so once they are filled,
 * SetChildren must run to link each category and question back to its parent; the Questions
 * property then flattens all categories. ApproverCommentModel carries one approver comment.
 */
using Newtonsoft.Json;
using SafetyProduct.Resources;
using SQLite;
using System;
using System.Collections.Generic;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditForm : DataItem
    {
        [JsonProperty("ActiveFormId")]
        public long ActiveFormId { get; set; }

        public bool IsThisFormIsUnsaved { get; set; }

        [JsonProperty("FormId")]
        [PrimaryKey]
        public override long ID { get; set; }

        [JsonProperty("InstanceId")]
        public long InstanceID { get; set; }

        [JsonProperty("IsFavorite")]
        public bool IsFavorite { get; set; }

        [JsonProperty("UserId")]
        public long UserID { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsComplete { get; set; }

        public string GPS { get; set; } = string.Empty;

        public string Location { get; set; }

        [JsonIgnore]
        public string CreatedDateDisplay
        {
            get
            {
                // Formats CreatedDate with the localized short date-time pattern; JsonIgnore keeps
                // this derived text out of the payload.
                return CreatedDate.ToString(LocalizationStrings.DateTimeFormatShort);
            }
        }

        [JsonProperty("Tracking")]
        public string TrackingID { get; set; }

        public string NameWithId
        {
            get
            {
                // A temporary instance ID is left out: InstanceID 42 with Name Fire gives "42
                // Fire" normally, and just "Fire" when IsTempInstanceID is true.
                if (IsTempInstanceID)
                {
                    return Name;
                }
                
                return string.Format("{0} {1}", InstanceID, Name);
            }
        }

        public bool IsTempInstanceID { get; set; }

        [JsonProperty("FacilitiesLocationId")]
        public int FacilitiesLocationId { get; set; }

        [JsonProperty("FacilityId")]
        public string FacilityID { get; set; }

        [JsonProperty("FacilityLocationId")]
        public long FacilityLocationID { get; set; }

        public string Notes { get; set; } = string.Empty;

        [Ignore]
        [JsonProperty("ImageIds")]
        public List<long> ImageIDs { get; set; } = new List<long>();

        [Ignore]
        public List<AuditCategory> Categories { get; set; } = new List<AuditCategory>();

        [JsonProperty("AssignedBusinessUnits")]
        public List<int> AssignedBusinessUnits { get; set; }

        public DateTime CreatedDate { get; set; }

        public int AuditFormTypeId { get; set; }

        public int? AssetId { get; set; }

        public int? AssetCategoryId
        {
            get; set;
            
        }

        [JsonProperty("Outbound")]
        public bool? Outbound { get; set; }

        [JsonProperty("DefaultFacilityId")]
        public int? DefaultFacilityId { get; set; }

        /// <summary>
        /// Converts the stored number through the ToEnum extension, passing Standard as the second
        /// argument.
        /// </summary>
        public EAuditFormTypes AuditFormType => AuditFormTypeId.ToEnum(EAuditFormTypes.Standard);

        public List<ApproverCommentModel> InspectionApproverComments { get; set; }

        [Ignore]
        [JsonIgnore]
        public List<AuditQuestion> Questions
        {
            get
            {
                // Builds a new list on each read, in category order and then question order, so
                // adding to the result does not change the form; every category needs a non-null
                // Questions list.
                var all = new List<AuditQuestion>();
                foreach (var cat in Categories)
                {
                    all.AddRange(cat.Questions);
                }

                return all;
            }
        }

        /// <summary>
        /// Sets each category's AuditForm back reference, which also sets its AuditFormID, then
        /// each question's Category before calling its SetAnswer. Run it after Categories is
        /// loaded; each category's Questions must be non-null.
        /// </summary>
        public void SetChildren()
        {
            foreach (var cat in Categories)
            {
                cat.AuditForm = this;
                foreach (var question in cat.Questions)
                {
                    question.Category = cat;
                    question.SetAnswer();
                }
            }
        }
    }

    public class ApproverCommentModel
    {
        public int Id { get; set; }
        public string Content { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
    }
}
