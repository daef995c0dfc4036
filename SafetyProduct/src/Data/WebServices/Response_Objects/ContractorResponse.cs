/*
 * Contractor record used both as a JSON response and as a SQLite row keyed by ID.
 */
using Newtonsoft.Json;
using SQLite;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class ContractorResponse : ResponseObject
    {
        /// <summary>
        /// The JSON key "Id" maps onto the overridden ID, which SQLite also uses as the table's
        /// primary key.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("Id")]
        public override long ID { get; set; }

        public string Name { get; set; }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string ContactEmail { get; set; }

        public int? WorkTypeId { get; set; }

        public string WorkTypeName { get; set; }

        /// <summary>
        /// Returning Name lets lists and pickers show the contractor by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
