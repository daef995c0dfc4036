/*
 * One search response: the total hit count and the materials returned.
 */
using Newtonsoft.Json;
using System.Collections.Generic;


namespace SafetyProduct.Models.SDS
{
    public class SDSResponseModel
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("Results")]
        public List<SDSMaterialModel> Results { get; set; }
    }
}
