/*
 * Reply from file storage describing one stored file, with each key mapped to its PascalCase JSON
 * name.
 */
using System;
using Newtonsoft.Json;

namespace SafetyProduct.Models.RemoteModels.General
{
    public class StorageResponseRmt
    {
        [JsonProperty("Id")]
        public long Id { get; set; }

        /// <summary>
        /// Typed as Guid, so a key that is not GUID text fails deserialization; StorageDetailsModel
        /// keeps the same key as a string.
        /// </summary>
        [JsonProperty("FileStorageKey")]
        public Guid FileStorageKey { get; set; }

        [JsonProperty("FileType")]
        public string FileType { get; set; }

        /// <summary>
        /// Content, Error and FileName are typed object, so each holds whatever JSON value arrives.
        /// </summary>
        [JsonProperty("Content")]
        public object Content { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("Error")]
        public object Error { get; set; }

        [JsonProperty("FileName")]
        public object FileName { get; set; }

        [JsonProperty("Url")]
        public string Url { get; set; }

        [JsonProperty("UrlStorage")]
        public string UrlStorage { get; set; }
    }
}
