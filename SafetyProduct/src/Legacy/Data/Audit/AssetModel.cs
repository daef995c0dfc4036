/*
 * Maps the JSON keys value and label onto an integer Id and a Label.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AssetModel
    {
        [JsonProperty("value")]
        public int Id { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
    }
}
