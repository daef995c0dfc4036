/*
 * Describes one asset entry on a form instance as JSON, with damage and non-conformance flags and
 * supporting photos. Each photo slot has an ID field and a FileView field, so a payload can carry
 * references, full file views, or both.
 */
using Newtonsoft.Json;
using SafetyProduct.Models.Tasks;
using System.Collections.Generic;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditFormInstanceMultipleAssetModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("AssetId")]
        public int? AssetId { get; set; }

        [JsonProperty("AssetTemplateId")]
        public int AssetTemplateId { get; set; }

        [JsonProperty("SerialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty("Damaged")]
        public bool Damaged { get; set; }

        [JsonProperty("NonConforming")]
        public bool NonConforming { get; set; }

        /// <summary>
        /// A list of IDs that pairs with DamagedImages; it stays null when the key is absent.
        /// </summary>
        [JsonProperty("DamagedImageIds")]
        public List<int> DamagedImageIds { get; set; }

        [JsonProperty("DamagedImages")]
        public List<FileView> DamagedImages { get; set; }

        [JsonProperty("BoLImageId")]
        public int? BoLImageId { get; set; }

        [JsonProperty("BoLImage")]
        public FileView BoLImage { get; set; }

        [JsonProperty("DamagedPalletImageId")]
        public int? DamagedPalletImageId { get; set; }

        [JsonProperty("DamagedPalletImage")]
        public FileView DamagedPalletImage { get; set; }

        /// <summary>
        /// NonConformingPalletId pairs with NonConformingPallet in the same way as the other ID and
        /// FileView pairs.
        /// </summary>
        [JsonProperty("NonConformingPalletId")]
        public int? NonConformingPalletId { get; set; }

        [JsonProperty("NonConformingPallet")]
        public FileView NonConformingPallet { get; set; }
    }
}
