/*
 * Wraps a request body as UTF-8 text with the application/json media type, either by serializing
 * an object (keeping null members and formatting with the invariant culture) or by passing
 * already-serialized JSON through unchanged.
 */
using System.Globalization;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace SafetyProduct.Data.WebServices
{
    public class JsonContent : StringContent
    {
        private const string JsonMediaType = "application/json";

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Include,
            Culture = CultureInfo.InvariantCulture
        };

        public JsonContent(object content) : this(JsonConvert.SerializeObject(content, Settings))
        {
        }

        public JsonContent(string jsonData) : base(jsonData, Encoding.UTF8, JsonMediaType)
        {
        }
    }
}
