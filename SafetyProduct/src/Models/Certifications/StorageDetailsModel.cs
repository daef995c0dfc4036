/*
 * Describes one stored file, such as a PDF attached to a certification or task, mapping its JSON
 * keys onto properties. EntityId and the Xamarin.Forms command have no JSON key mapping.
 */
using Xamarin.Forms;
using Newtonsoft.Json;

namespace SafetyProduct.Models.Certifications
{
    public class StorageDetailsModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("urlStorage")]
        public string UrlStorage { get; set; }

        [JsonProperty("fileStorageKey")]
        public string FileStorageKey { get; set; }

        [JsonProperty("fileType")]
        public string FileType { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }

        public int? EntityId { get; set; }

        /// <summary>
        /// A view binds this command to download the file when it is tapped.
        /// </summary>
        public Command OnDownloadPdfTap { get; set; }
    }
}
