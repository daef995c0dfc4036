/*
 * One row of an employee's statement grid, with the incident, statement and employee IDs, a
 * completion flag and a date.
 */
using System;
using Newtonsoft.Json;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class EmployeeGridResponse : ResponseObject
    {
        [JsonProperty("IncidentId")]
        public string IncidentId { get; set; }

        [JsonProperty("StatementId")]
        public string StatementId { get; set; }

        [JsonProperty("EmployeeId")]
        public string EmployeeId { get; set; }

        /// <summary>
        /// The JSON keys Date and Type are renamed here to IncidentDate and StatementType.
        /// </summary>
        [JsonProperty("Date")]
        public DateTime IncidentDate { get; set; }

        [JsonProperty("Type")]
        public string StatementType { get; set; }

        [JsonProperty("IsComplete")]
        public bool IsComplete { get; set; }
    }
}
