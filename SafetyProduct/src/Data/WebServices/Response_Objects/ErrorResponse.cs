/*
 * Bare error payload with one Message, bound by property name.
 */
using Newtonsoft.Json;
namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class ErrorResponse
    {
        public string Message { get; set; }
    }
}
