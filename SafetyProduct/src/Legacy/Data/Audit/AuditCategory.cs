/*
 * Holds one audit category both as a SQLite row keyed by the JSON CategoryId and as a JSON model
 * with questions, scores and subcategories. Setting AuditForm copies the form's ID into
 * AuditFormID, which is the stored link because the form object itself is skipped by SQLite and
 * JSON. Equality is by ID alone.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditCategory : DataItem, IEqualityComparer<AuditCategory>
    {
        private AuditForm _auditForm;

        [JsonProperty("CategoryId")]
        [PrimaryKey]
        public override long ID { get; set; }
        
        public string Name { get; set; }

        public int Order { get; set; }

        [JsonIgnore]
        public long AuditFormID { get; set; }

        [JsonIgnore]
        [Ignore]
        public AuditForm AuditForm
        {
            get
            {
                return _auditForm;
            }
            set
            {
                _auditForm = value;
                // The assigned value must not be null, since its ID is read here to keep
                // AuditFormID in step.
                AuditFormID = _auditForm.ID;
            }
        }

        public int? WidgetId { get; set; }

        [JsonIgnore]
        public AuditWidgetType WidgetType
        {
            get
            {
                // A missing WidgetId means Question; any other number is cast with no range check,
                // so it may not match a named member.
                return WidgetId.HasValue ?
                    (AuditWidgetType)WidgetId.Value : 
                    AuditWidgetType.Question;
            }
        }

        [Ignore]
        [JsonProperty("Scores")]
        public List<Score> ScoreQuestionsList { get; set; }

        public List<AuditSubCategoryModel> SubCategories { get; set; }

        public List<AuditQuestion> Questions { get; set; }

        public int SelectedScores { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is AuditCategory))
            {
                return false;
            }

            return Equals(obj as AuditCategory, this);
        }

        /// <summary>
        /// Compares IDs only, so categories with the same ID but different names count as equal;
        /// both arguments must be non-null.
        /// </summary>
        public bool Equals(AuditCategory x, AuditCategory y)
        {
            return x.ID == y.ID;
        }

        public int GetHashCode(AuditCategory obj)
        {
            return obj.ID.GetHashCode();
        }
    }
    public class AuditSubCategoryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int WidgetId { get; set; }
        public int OrderId { get; set; }
    }
}
