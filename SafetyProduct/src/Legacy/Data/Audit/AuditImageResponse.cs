/*
 * JSON result of an image request: the JSON Id fills ID, alongside an Error text and the content,
 * storage key, file type and description.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditImageResponse
    {

        [JsonProperty("Id")]
        public long ID { get; set; }

        public string Error { get; set; }

        public string Content { get; set; }

        public string FileStorageKey { get; set; }

        public string FileType { get; set; }

        public string Description { get; set; }
    }
}
