/*
 * A flat view of an asset for task screens. It has the same category flags and location text as
 * AssetModelRmt, but int ids and no storage attributes. Derived members recompute on every read:
 * the category enum from AssetCategoryTypeId, the formatted plate expiration, and
 * FormattedLocation from the shared ReportData facility and location lists.
 */
using System;
using System.Globalization;
using System.Linq;
using SafetyProduct.Models.RemoteModels;
using SafetyProduct.Models.RemoteModels.General;

namespace SafetyProduct.Models.Tasks
{
    public class AssetViewModel
    {
        public int Id { get; set; }

        public string SerialNumber { get; set; }

        public string Description { get; set; }

        public bool IsActive { get; set; }

        public string ModelNumber { get; set; }

        public string Manufacturer { get; set; }

        public int AssetCategoryId { get; set; }

        public int AssetCategoryTypeId { get; set; }

        public int CompanyId { get; set; }

        public int FacilityId { get; set; }

        public int FacilityLocationId { get; set; }

        public string Location { get; set; }

        public string Vin { get; set; }

        public string LicensePlateNumber { get; set; }

        public string LicensePlateState { get; set; }

        public DateTimeOffset? LicensePlateExpiration { get; set; }

        public string FacilityLocationDetails { get; set; }

        /// <summary>
        /// No spaces around the dash; for example, serial A12 and manufacturer M give "A12-M", and
        /// a null part leaves its side empty.
        /// </summary>
        public string FullName => SerialNumber + "-" + Manufacturer;

        public int BusinessUnitId { get; set; }

        public string Voltage { get; set; }

        public string MADDistance { get; set; }

        /// <summary>
        /// Null without an expiration; otherwise the full month name, a comma and the year, in the
        /// default thread culture, or the current culture if that is null.
        /// </summary>
        public string LicensePlateExpirationFormatted => LicensePlateExpiration?.ToString("MMMM, yyyy", CultureInfo.DefaultThreadCurrentCulture);

        public bool IsMotorVehicle => AssetCategoryType == AssetCategoryTypes.MotorVehicle
                                      || AssetCategoryType == AssetCategoryTypes.Trailer;

        public bool IsSubstationAndFeeder => AssetCategoryType == AssetCategoryTypes.SubstationAndFeeder;

        /// <summary>
        /// ToEnum is given General as its default value.
        /// </summary>
        public AssetCategoryTypes AssetCategoryType => AssetCategoryTypeId.ToEnum(AssetCategoryTypes.General);

        public string FormattedLocation
        {
            get
            {
                // Both shared lists are accessed with null-conditionals, so lists that are not
                // loaded give null names instead of throwing.
                var facility = Legacy.Data.Audit.ReportData.SharedInstance.UserFacilities?.FirstOrDefault(f => f.ID == FacilityId)?.FacilityName;
                string location = Legacy.Data.Audit.ReportData.SharedInstance.AllLocationList?.FirstOrDefault(l => l.ID == FacilityLocationId)?.Name;
                if (string.IsNullOrEmpty(location))
                {
                    location = location ?? "";
                }

                // For example, gives "Main - " when only facility "Main" matches, and " - " when
                // neither matches.
                return facility + " - " + location;
            }
        }
    }
}
