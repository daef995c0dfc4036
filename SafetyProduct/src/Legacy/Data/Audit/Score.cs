/*
 * Score record read from JSON and stored in SQLite; JsonProperty fixes each JSON field name, so
 * renaming a C# property leaves the JSON format unchanged.
 */
using Newtonsoft.Json;
using SQLite;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class Score : DataItem
    {
        [JsonProperty("FormCategoryId")]
        public long FormCategoryId { get; set; }

        [JsonProperty("ScoreValue")]
        public int? ScoreValue { get; set; }

        [JsonProperty("ScoreLabel")]
        public string ScoreLabel { get; set; }

        [JsonProperty("SubCategoryId")]
        public int SubCategoryId { get; set; }

        /// <summary>
        /// The JSON field Id fills the overridden ID, which is also the SQLite primary key; it
        /// stays 0 when the JSON has no Id.
        /// </summary>
        [JsonProperty("Id")]
        [PrimaryKey]
        public override long ID { get; set; } = 0;
    }
}
