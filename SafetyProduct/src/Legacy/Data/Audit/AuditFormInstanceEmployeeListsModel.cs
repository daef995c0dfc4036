/*
 * JSON pair linking an employee list entry Id to a UserId, both integers.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditFormInstanceEmployeeListsModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("UserId")]
        public int UserId { get; set; }
    }
}
