/*
 * Represents one asset both as a remote payload and as a SQLite row. The attribute list is stored
 * as a text blob, and OldAssetFacility is kept out of the table. Category flags derive from
 * AssetCategoryTypeId on each read. FormattedLocation searches the shared ReportData facility and
 * location lists on every read, so its text depends on those lists being loaded. ToString also
 * backs StringRepresentation for binding.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace SafetyProduct.Models.RemoteModels.General
{
    public class AssetModelRmt : DataItem, IBusinessUnit
    {
        public override long ID { get; set; }

        public string StringRepresentation => ToString();

        public string SerialNumber { get; set; }

        public string Description { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// Trailers count as motor vehicles here too.
        /// </summary>
        public bool IsMotorVehicle => AssetCategoryType == AssetCategoryTypes.MotorVehicle || AssetCategoryType == AssetCategoryTypes.Trailer;

        public bool IsSubstationAndFeeder => AssetCategoryType == AssetCategoryTypes.SubstationAndFeeder;

        public DateTimeOffset DateAcquired { get; set; }

        public string Vin { get; set; }

        public string LicensePlateNumber { get; set; }

        public string LicensePlateState { get; set; }

        public DateTimeOffset? LicensePlateExpiration { get; set; }

        /// <summary>
        /// Null when no expiration is set. Otherwise it gives the full month name, a comma and a
        /// four-digit year, using the default thread culture; if that culture is null, the current
        /// culture applies.
        /// </summary>
        public string LicensePlateExpirationFormatted => LicensePlateExpiration?.ToString("MMMM, yyyy", CultureInfo.DefaultThreadCurrentCulture);

        public int AssetCategoryTypeId { get; set; }

        public AssetCategoryTypes AssetCategoryType => AssetCategoryTypeId.ToEnum(AssetCategoryTypes.General);

        public string ModelNumber { get; set; }

        public string Manufacturer { get; set; }

        public int AssetCategoryId { get; set; }

        public int CompanyId { get; set; }

        public string MADDistance { get; set; }

        public string Voltage { get; set; }

        public int FacilityId { get; set; }

        public int FacilityLocationId { get; set; }
        
        public DateTimeOffset? DateRetired { get; set; }

        public decimal? Cost { get; set; }

        public int? AssetRetiredReasonId { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// SQLite-Net Extensions serializes this list into the named string property on write and
        /// rebuilds it on read, so both names must stay in step.
        /// </summary>
        [TextBlob("AssetAttributeDataModelsBlobbed")]
        public List<AssetAttributeDataApiModel> AssetAttributeDataModels { get; set; }

        //serialized AssetAttributeDataModels
        public string AssetAttributeDataModelsBlobbed { get; set; }

        [JsonProperty("BusinessUnitId")]
        public int BusinessUnitId { get; set; }

        public string FormattedLocation
        {
            get
            {
                // A facility or location with no match gives null, and string concatenation
                // renders null as empty.
                var facility = ReportData.SharedInstance.UserFacilities.FirstOrDefault(f => f.ID == FacilityId)?.FacilityName;
                string location = ReportData.SharedInstance.AllLocationList
                    .FirstOrDefault(l => l.ID == FacilityLocationId)?.Name;
                if (string.IsNullOrEmpty(location))
                {
                    location = location ?? "";
                }

                // For example, facility "Main" with no matching location gives "Main - "; neither
                // found gives " - ".
                return facility + " - " + location;
            }
        }

        /// <summary>
        /// Ignore keeps this object out of the SQLite table columns.
        /// </summary>
        [Ignore]
        public OldAssetFacilityModelRmt OldAssetFacility { get; set; }

        /// <summary>
        /// Saved assets (ID above zero) show serial and manufacturer; for example, serial A12 with
        /// manufacturer M gives "A12 - M". An asset with ID zero or less shows only its serial
        /// number.
        /// </summary>
        public override string ToString()
        {
            if (ID > 0)
            {
                return SerialNumber + " - " + Manufacturer;
            }

            return SerialNumber;
        }
    }
}
