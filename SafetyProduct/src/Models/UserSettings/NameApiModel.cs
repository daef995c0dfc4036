/*
 * SQLite-stored id and name pair; JsonProperty maps the JSON Id field onto the overridden ID
 * primary key, and ToString gives the name.
 */
using Newtonsoft.Json;
using SafetyProduct.Legacy.Data.Audit;
using SQLite;

namespace SafetyProduct.Models.UserSettings
{
    public class NameApiModel : DataItem
    {
        [PrimaryKey]
        [JsonProperty("Id")]
        public override long ID { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
