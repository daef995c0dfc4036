/*
 * JSON model of a named location within a facility, linked by FacilityId, with IsOther and
 * IsActive flags.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Models
{
    public class FacilityLocation
    {
        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("FacilityId")]
        public long FacilityId { get; set; }

        [JsonProperty("IsOther")]
        public bool IsOther { get; set; }

        [JsonProperty("IsActive")]
        public bool IsActive { get; set; }
    }
}
