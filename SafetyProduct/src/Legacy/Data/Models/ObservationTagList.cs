/*
 * JSON model of one observation tag, carrying its Id, Name, a checked state and an IsActive flag.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Models
{
    public class ObservationTagList
    {
        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("IsChecked")]
        public bool IsChecked { get; set; }

        [JsonProperty("IsActive")]
        public bool IsActive { get; set; }
    }
}
