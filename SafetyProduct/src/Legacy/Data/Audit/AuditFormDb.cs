/*
 * Flat SQLite row for an audit form, keyed by an ID without auto-increment, so the caller supplies
 * the ID. Image IDs, categories and assigned business units, which AuditForm keeps as lists, are
 * held here as strings, and SuperintendentID exists only here. With no access modifier the class
 * is internal to its assembly.
 */
using SafetyProduct.Resources;
using SQLite;
using System;

namespace SafetyProduct.Legacy.Data.Audit
{
    class AuditFormDb: DataItem
    {
        [PrimaryKey]
        public override long ID { get; set; }
        public long InstanceID { get; set; }
        public long ActiveFormId { get; set; }
        public long UserID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsComplete { get; set; }
        /// <summary>
        /// GPS and Notes start as empty strings rather than null.
        /// </summary>
        public string GPS { get; set; } = string.Empty;
        public string Location { get; set; }
        public string TrackingID { get; set; }
        public string FacilityID { get; set; }
        public int SuperintendentID { get; set; }
        public long FacilityLocationID { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Notes { get; set; } = string.Empty;
        public string ImageIDs { get; set; }
        public string Categories { get; set; }
        public int? AssetCategoryId { get; set; }
        public int? AssetId { get; set; }
        public int AuditFormTypeId { get; set; }
        public bool IsThisFormIsUnsaved { get; set; }
        public bool IsFavorite { get; set; }
        public string AssignedBusinessUnitsIdsList { get; set; }
        public int FacilitiesLocationId { get; set; }

        public int? DefaultFacilityId { get; set; }

        public bool? Outbound { get; set; }
    }
}
