using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.UserSettings;

namespace SafetyProduct.Legacy.Data.WebServices
{
    /// <summary>
    /// ErrorCode is 0 when the JSON omits it, since int defaults to zero.
    /// </summary>
    public class JsonResult
    {
        public string ErrorMessage
        {
            get;
            set;
        }

        public string ErrorTitle { get; set; }

        public int ErrorCode { get; set; }
    }

    /// <summary>
    /// Object-typed members take whatever JSON value arrives, with no fixed type to convert into.
    /// </summary>
    public class JsonResultObject
    {
        public object ContentEncoding { get; set; }
        public object ContentType { get; set; }
        public JsonResult Data { get; set; }
        public int JsonRequestBehavior { get; set; }
        public object MaxJsonLength { get; set; }
        public object RecursionLimit { get; set; }
    }

    public class AuthResult
    {
        /// <summary>
        /// These members are bound to the snake_case field names of an OAuth 2.0 error response.
        /// </summary>
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }


    /// <summary>
    /// Describes one authenticated request waiting in a submission queue.
    /// </summary>
    public class QueueObject
    {
        #region Delegates
        public delegate string MakeUrlString(StatementData statementData);
        /// <summary>
        /// Defaults to 25 seconds for every instance unless a caller assigns another value.
        /// </summary>
        public TimeSpan Timeout = TimeSpan.FromSeconds(25);

        #endregion

        #region Public Properties
        public ServiceTypeEnumeration ServiceType;

        /// <summary>
        /// Id of the string to include in the response fro the API. The string is in the Json body sent in a request to the server. it may be needed for Uploading a signature
        /// </summary>
        public string Key;

        /// <summary>
        /// The success and failure callbacks are plain fields, so either can be left null.
        /// </summary>
        public Action<HttpResponseMessage> SuccessAction;

        public Action<System.Exception> FailureAction;

        /// <summary>
        /// Content to be sent. This is the PUBLISH:{...} string that the report contains.
        /// </summary>
        public HttpContent Content;

        /// <summary>
        /// Function that accepts a statement to be submitted and will create the appropriate endpoint for the API
        /// </summary>
        public MakeUrlString MakeUrl;

        /// <summary>
        /// AS needed, any additional headers to be sent in the request. This queue is requied to make Authenticated requests, and will always add an authenticated header containing the Bearer token.
        /// </summary>
        public List<MediaTypeWithQualityHeaderValue> AdditionalHeaders;

        /// <summary>
        /// Used to allow restarting of the queue in the case that the 401 error is sent in the response after submissions have started. It insures that the order of the submissions will be maintained without sending another non 401 error too soon.
        /// </summary>
        public int TimesAttempted;
        #endregion
    }
}
