/*
 * Emergency reply carrying an incident ID and a statement on top of the inherited error fields.
 */
using Newtonsoft.Json;
namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class EmergencyResponse : ResponseObject
    {
        [JsonProperty("IncidentId")]
        public string IncidentId { get; set; }
        [JsonProperty("Statement")]
        public string Statement { get; set; }
    }
}
