/*
 * Work type whose JSON key "Id" fills ID and whose ToString returns its Name.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class WorkTypeRm
    {
        [JsonProperty("Id")]
        public long ID { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
