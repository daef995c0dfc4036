/*
 * Holds one audio record that Newtonsoft.Json reads from and writes to JSON, with each property
 * bound to an explicit JSON key.
 */
namespace SafetyProduct.Legacy.Data.Models
{
    using Newtonsoft.Json;

    public class AudioInfo
    {
        [JsonProperty("Id")]
        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// Bound to the JSON key ImageURL, so incoming payloads must use that key to fill
        /// AudioStorageURL.
        /// </summary>
        [JsonProperty("ImageURL")]
        public string AudioStorageURL
        {
            get;
            set;
        }

        [JsonProperty("ContentAsBase64")]
        public string ContentAsBase64
        {
            get;
            set;
        }

        [JsonProperty("Type")]
        public string Type
        {
            get;
            set;
        }
    }
}
