/*
 * Facility record from the server, also stored as a SQLite row, identified by the string
 * FacilityId from which the numeric ID is parsed and to which it is written back.
 */
using System;
using Newtonsoft.Json;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SQLite;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class FacilityResponse : ResponseObject, IEquatable<FacilityResponse>, IBusinessUnit
    {
        [PrimaryKey]
        public override long ID
        {
            // A null or empty FacilityId reads as 0; any other value goes through int.Parse, which
            // throws on non-numeric text.
            get
            {
                return !String.IsNullOrEmpty(FacilityId) ? int.Parse(FacilityId) : 0;
            }
            set
            {
                base.ID = value;
                this.FacilityId = value.ToString();
            }
         }

        [JsonProperty("Id")]
        public string FacilityId { get; set; }

        [JsonProperty("Name")]
        public string FacilityName { get; set; }

        [JsonProperty("BusinessUnitId")]
        public int BusinessUnitId { get; set; }

        /// <summary>
        /// Equality and hashing both use FacilityId only, and a null FacilityId throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return FacilityId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is FacilityResponse))
                return false;
            return Equals((FacilityResponse)obj);
        }

        public bool Equals(FacilityResponse other)
        {
            return other?.FacilityId == FacilityId;
        }

        public override string ToString()
        {
            return FacilityName;
        }
    }
}
