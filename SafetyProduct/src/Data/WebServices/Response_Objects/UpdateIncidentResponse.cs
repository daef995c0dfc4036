/*
 * Reply to an incident update, returning the incident and statement IDs.
 */
using Newtonsoft.Json;
namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class UpdateIncidentResponse : ResponseObject
    {

        public string IncidentId { get; set; }

        public string StatementId { get; set; }
    }
}
