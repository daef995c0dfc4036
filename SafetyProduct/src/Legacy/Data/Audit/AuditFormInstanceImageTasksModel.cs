/*
 * Describes one image task in a form instance as JSON: whether it was skipped and why, the
 * assigned task text, and the image either as a full FileApiModel or as a nullable ImageId.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditFormInstanceImageTasksModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Skipped")]
        public bool Skipped { get; set; }

        [JsonProperty("SkipReason")]
        public string SkipReason { get; set; }

        [JsonProperty("AssignedTask")]
        public string AssignedTask { get; set; }

        [JsonProperty("Image")]
        public FileApiModel Image { get; set; }

        [JsonProperty("ImageId")]
        public int? ImageId { get; set; }
    }
}
