/*
 * Tag with a name and business unit ids, where the JSON key "Id" fills ID.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class TagsModel
    {
        [JsonProperty("Id")]
        public int ID { get; set; }

        public string Name { get; set; }

        public List<int> BusinessUnits { get; set; }
    }
}
