/*
 * Json.NET mapping of a user-status payload with camelCase names; "isActive" is read into the
 * property IsAcive, and absent booleans stay false.
 */
using Newtonsoft.Json;

namespace SafetyProduct.Legacy.Data.WebServices.ResponseObjects
{
    public class UserStatusResponse
    {
        [JsonProperty("isActive")]
        public bool IsAcive { get; set; }
        [JsonProperty("isRestricted")]
        public bool IsRestricted { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("isRequirePasswordChange")]
        public bool IsRequirePasswordChange { get; set; }
        [JsonProperty("fullName")]
        public string FullName { get; set; }

    }
}
