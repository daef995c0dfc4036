/*
 * A request to add a safety data sheet, written and read as JSON with camel-case keys. It carries
 * the product, manufacturer, alias, relevant locations, contact, notes, status and an optional
 * attached file.
 */
using System;
using Acr.UserDialogs;
using SafetyProduct.Legacy.Data.Audit;
using Newtonsoft.Json;

namespace SafetyProduct.Models.SDS
{
    public class SDSRequestModel
    {
        /// <summary>
        /// Id and UserId have no JsonProperty attribute, so Json.NET uses their property names.
        /// </summary>
        public int Id { get; set; }

        public int UserId { get; set; }

        [JsonProperty("createdDate")]
        public DateTimeOffset CreatedDate { get; set; }

        [JsonProperty("sdsStatusId")]
        public int SdsStatusId { get; set; }

        [JsonProperty("requestProcessed")]
        public bool RequestProcessed { get; set; }

        [JsonProperty("productName")]
        public string ProductName { get; set; }

        [JsonProperty("manufacturerName")]
        public string ManufacturerName { get; set; }

        [JsonProperty("productId")]
        public string ProductId { get; set; }

        [JsonProperty("alias")]
        public string Alias { get; set; }

        [JsonProperty("relevantLocations")]
        public string RelevantLocations { get; set; }

        [JsonProperty("contactEmail")]
        public string ContactEmail { get; set; }

        /// <summary>
        /// Nullable, so a request can carry no linked storage detail.
        /// </summary>
        [JsonProperty("storageDetailId")]
        public int? StorageDetailId { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        /// <summary>
        /// FileApiModel comes from the imported Legacy.Data.Audit namespace.
        /// </summary>
        [JsonProperty("file")]
        public FileApiModel File { get; set; }
    }
}
