/*
 * Statement fetched from the server, with its fields kept as a name-to-dynamic-value map and
 * exposed as public fields rather than properties.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class GetStatementResponse : ResponseObject
    {
        [JsonProperty("Properties")]
        public Dictionary<string, dynamic> Properties;

        [JsonProperty("IncidentId")]
        public string IncidentId;

        [JsonProperty("StatementId")]
        public string StatementId;

    }
}
