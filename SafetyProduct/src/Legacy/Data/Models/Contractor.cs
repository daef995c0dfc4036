/*
 * JSON name and 64-bit Id of a contractor, with keys matching the property names.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Models
{
    public class Contractor
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Id")]
        public long Id { get; set; }
    }
}
