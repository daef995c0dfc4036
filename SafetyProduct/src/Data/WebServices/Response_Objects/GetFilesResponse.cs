/*
 * Stored file returned by the server, with its storage key, file type, description and content as
 * a string, plus the inherited error fields.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class GetFilesResponse : ResponseObject
    {
        [JsonProperty("FileStorageKey")]
        public string FileStorageKey { get; set; }
        [JsonProperty("FileType")]
        public string FileType { get; set; }
        [JsonProperty("Content")]
        public string Content { get; set; }
        [JsonProperty("Description")]
        public string Description { get; set; }
    }
}
