/*
 * Base class for server replies, holding the error details, the exception code and the HTTP
 * status.
 */
using Newtonsoft.Json;
using System.Net;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class ResponseObject : DataItem
    {
        [JsonProperty("Error")]
        public string Error { get; set; }

        /// <summary>
        /// True whenever Error is null or empty; ResponseCode plays no part.
        /// </summary>
        public bool IsSuccessful
        {
            get
            {
                return string.IsNullOrEmpty(Error);
            }
        }

        public HttpStatusCode ResponseCode { get; set; }

        public int? ExceptionCode { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorTitle { get; set; }

        public override long ID { get; set; }

        /// <summary>
        /// Reads an error envelope. Data's ErrorTitle fills both Error and ErrorTitle, so any title
        /// marks the reply unsuccessful, while a null result or null Data leaves every field null
        /// and IsSuccessful true.
        /// </summary>
        public ResponseObject(string responseString)
        {
            JsonResultObject resultObj = JsonConvert.DeserializeObject<JsonResultObject>(responseString);
            this.Error = resultObj?.Data?.ErrorTitle;
            this.ExceptionCode = resultObj?.Data?.ErrorCode;
            this.ErrorTitle = resultObj?.Data?.ErrorTitle;
            this.ErrorMessage = resultObj?.Data?.ErrorMessage;
        }

        public ResponseObject()
        {
        }
    }
}
