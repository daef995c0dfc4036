/*
 * A downloaded safety data sheet file; Json.NET reads the byte content from base64 text.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Models.SDS
{
    public  class SDSDocument
    {
        [JsonProperty("FileName")]
        public string FileName { get; set; }
        [JsonProperty("Content")]
        public byte[] Content { get; set; }
    }
}
