/*
 * Pairs an AuditQuestion with nullable yes and no display flags and yes and no answer texts; the
 * JSON key AdditionalQuestion is read into OneAdditionalQuestion.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AdditionalQuestion
    {
        [JsonProperty("AdditionalQuestion")]
        public AuditQuestion OneAdditionalQuestion { get; set; }

        [JsonProperty("DisplayOnYes")]
        public bool? DisplayOnYes { get; set; }

        [JsonProperty("DisplayOnNo")]
        public bool? DisplayOnNo { get; set; }

        public string YesAnswer { get; set; }

        public string NoAnswer { get; set; }

    }
}
