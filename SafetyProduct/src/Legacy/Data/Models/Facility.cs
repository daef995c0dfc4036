/*
 * JSON model of a facility with its company, address parts and establishment, plus an IsActive
 * flag. Each key is pinned by JsonProperty, so renaming a property keeps the wire name.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Models
{
    public class Facility
    {
        /// <summary>
        /// CompanyId and EstablishmentId are 64-bit and default to 0 when absent.
        /// </summary>
        [JsonProperty("CompanyId")]
        public long CompanyId { get; set; }

        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Address1")]
        public string Address1 { get; set; }

        [JsonProperty("Address2")]
        public string Address2 { get; set; }

        [JsonProperty("City")]
        public string City { get; set; }

        [JsonProperty("State")]
        public string State { get; set; }

        [JsonProperty("Zip")]
        public string Zip { get; set; }

        [JsonProperty("EstablishmentId")]
        public long EstablishmentId { get; set; }

        [JsonProperty("IsActive")]
        public bool IsActive { get; set; }
    }
}
