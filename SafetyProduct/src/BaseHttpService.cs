/*
 * Turns HTTP calls into IResponseData results, so callers branch on a response code instead of
 * catching exceptions. Every verb method first checks connectivity and returns NoConnection
 * without sending anything when offline. Otherwise it builds the request through CreateRequest,
 * sends it with the HttpClient taken from the locator, and deserializes the body into T with
 * Newtonsoft.Json. Non-success statuses, transport errors and JSON errors are folded into the
 * result, while TaskCanceledException is rethrown. The locator is held for the service's lifetime
 * and disposed with it, and each request reads its client afresh.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.WebServices;
using SafetyProduct.Resources;

namespace SafetyProduct
{
    /// <summary>
    /// TU supplies the HttpClient; derived services add endpoint methods on top of the protected
    /// verb helpers.
    /// </summary>
    public abstract class BaseHttpService<TU> : IDisposable where TU : IClientLocator
    {
        private TU _clientLocator;
        /// <summary>
        /// Read from the locator at each access, so whatever client the locator holds at send time
        /// is the one used.
        /// </summary>
        protected HttpClient Client => _clientLocator.Client;

        public BaseHttpService(TU clientLocator)
        {
            _clientLocator = clientLocator;
        }

        /// <summary>
        /// Forwards to the locator; requests sent afterwards go through whatever Client the locator
        /// then returns.
        /// </summary>
        public virtual void RefreshClientConfig()
        {
            _clientLocator.RefreshClientConfig();
        }

        /// <summary>
        /// The service owns the locator it was given: disposing the service disposes the locator
        /// and whatever it holds.
        /// </summary>
        public void Dispose()
        {
            _clientLocator.Dispose();
        }

        /// <summary>
        /// Sends with CancellationToken.None, so the request can only end by completing, failing or
        /// timing out.
        /// </summary>
        protected Task<IResponseData<T>> GetAsync<T>(string url, Dictionary<string, object> headers = null) where T : new()
        {
            return GetAsync<T>(url, CancellationToken.None, headers);
        }

        protected async Task<IResponseData<T>> GetAsync<T>(string url, CancellationToken token, Dictionary<string, object> headers = null) where T : new()
        {
            //OfflineData
            if(!WebServices.HasNetworkConnection())
            {
                return new ResponseData<T>(EResponseCode.NoConnection, LocalizationStrings.E_ConnectionFailed);
            }
            try
            {
                // ConfigureAwait(false) lets the rest of this method run on a thread-pool thread
                // rather than the calling context.
                var response = await Client.SendAsync(CreateRequest(HttpMethod.Get, url, headers), token).ConfigureAwait(false);
                if (response.IsSuccessStatusCode)
                {
                    // The content is disposed once its text has been read, since nothing else uses
                    // it.
                    using (HttpContent stringContentResponse = response.Content)
                    {
                        var result = await stringContentResponse.ReadAsStringAsync().ConfigureAwait(false);
                        // These settings are applied only to audit-instance URLs: dates must be
                        // ISO strings, are parsed to DateTime and converted to UTC.
                        var errorObject = new JsonSerializerSettings
                        {
                            DateFormatHandling = DateFormatHandling.IsoDateFormat,
                            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                            DateParseHandling = DateParseHandling.DateTime
                        };
                        var singleObject = default(T);
                        // Case-insensitive substring test. "Api/AuditInstance/7" matches after
                        // lowering, but "api/auditinstance/7" without the leading slash does not
                        // and is parsed with default settings.
                        if (url.ToLowerInvariant().Contains("/api/auditinstance"))
                        {
                            singleObject = JsonConvert.DeserializeObject<T>(result, errorObject);
                        }
                        else
                        {
                            singleObject = JsonConvert.DeserializeObject<T>(result);
                        }
                        // The code is Ok even when the body deserializes to null, for example a
                        // literal "null" body, so Data can be null on success.
                        return new ResponseData<T>(singleObject, EResponseCode.Ok);
                    }
                }
                // Only GET reports status and reason here; the other verbs parse the error body
                // instead.
                var responseMessage = GetResponseMessage(response);

                return new ResponseData<T>(response.StatusCode.ToDomainCode(), responseMessage);
            }
            catch (UnauthorizedAccessException uae)
            {
                return new ResponseData<T>(EResponseCode.Unauthorized, uae.Message);
            }
            catch (HttpRequestException httpRequestException)
            {
                // GetBaseException follows InnerException to the innermost exception, so the
                // message names the root cause, such as a socket or DNS failure, rather than the
                // wrapper.
                var baseException = httpRequestException.GetBaseException();
                return new ResponseData<T>(EResponseCode.Exception, baseException.Message);
            }
            catch (JsonSerializationException jsonException)
            {
                return new ResponseData<T>(EResponseCode.JsonFail, jsonException.Message);
            }
            catch (TaskCanceledException tcanceledException)
            {
                // Cancellation propagates to the caller. HttpClient timeouts also surface as
                // TaskCanceledException, so they escape here too instead of becoming a response
                // code.
                throw;
            }
            catch (Exception exc)
            {
                // Anything else becomes Unknown. This includes JsonReaderException from malformed
                // JSON text, which is not a JsonSerializationException.
                return new ResponseData<T>(EResponseCode.Unknown, exc.Message);
            }
        }

        protected Task<IResponseData<T>> DeleteAsync<T>(string url, Dictionary<string, object> headers = null) where T : new()
        {
            // Delegates with CancellationToken.None.
            return DeleteAsync<T>(url, CancellationToken.None, headers);
        }

        /// <summary>
        /// Private and reached only from the overload above, so its token parameter always receives
        /// CancellationToken.None. Unlike GET, the body is read before the status check. A failure
        /// is parsed as JsonResultObject for a title and message, and the code is always Exception
        /// whatever the status.
        /// </summary>
        private async Task<IResponseData<T>> DeleteAsync<T>(string url, CancellationToken none, Dictionary<string, object> headers) where T : new()
        {
            //OfflineData
            if (!WebServices.HasNetworkConnection())
            {
                return new ResponseData<T>(EResponseCode.NoConnection, LocalizationStrings.E_ConnectionFailed);
            }
            try
            {
                var postResult = await Client.SendAsync(CreateRequest(HttpMethod.Delete, url, headers), none).ConfigureAwait(false);

                using (HttpContent stringContentResult = postResult.Content)
                {
                    var resultJson = await stringContentResult.ReadAsStringAsync().ConfigureAwait(false);

                    if(postResult.IsSuccessStatusCode)
                    {
                        return new ResponseData<T>(JsonConvert.DeserializeObject<T>(resultJson), EResponseCode.Ok);
                    }
                    var errors = JsonConvert.DeserializeObject<JsonResultObject>(resultJson);
                    // The null-conditionals let an empty or "null" error body produce a null title
                    // and message instead of throwing.
                    return new ResponseData<T>(EResponseCode.Exception, errors?.Data?.ErrorTitle, errors?.Data?.ErrorMessage);
                }
            }
            catch (UnauthorizedAccessException uae)
            {
                return new ResponseData<T>(EResponseCode.Unauthorized, uae.Message);
            }
            catch (HttpRequestException httpRequestException)
            {
                var baseException = httpRequestException.GetBaseException();
                return new ResponseData<T>(EResponseCode.Exception, baseException.Message);
            }
            catch (TaskCanceledException tcanceledException)
            {
                throw;
            }
            catch (JsonSerializationException jsonException)
            {
                return new ResponseData<T>(EResponseCode.JsonFail, jsonException.Message);
            }
            catch (Exception exc)
            {
                return new ResponseData<T>(EResponseCode.Unknown, exc.Message);
            }
        }

        /// <summary>
        /// The connectivity check and the forced Content-Type still apply; only cancellation is
        /// unavailable.
        /// </summary>
        protected Task<IResponseData<T>> PostAsync<T>(string url, Dictionary<string, object> headers = null, HttpContent content = null) where T : new()
        {
            return PostAsync<T>(url, CancellationToken.None, headers, content);
        }

        /// <summary>
        /// When content is non-null, its Content-Type is forced to application/json, overwriting
        /// whatever the caller set on that same object. Error bodies are parsed as JSON, with a
        /// separate branch for the token endpoint.
        /// </summary>
        protected async Task<IResponseData<T>> PostAsync<T>(string url, CancellationToken token, Dictionary<string, object> headers, HttpContent content = null)
        {
            //OfflineData
            if (!WebServices.HasNetworkConnection())
            {
                return new ResponseData<T>(EResponseCode.NoConnection, LocalizationStrings.E_ConnectionFailed);
            }

            try
            {
                if (content != null)
                {
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                }

                // Placeholder only; it is replaced by the read body before any use.
                string result = string.Empty;

                var postResult = await Client.SendAsync(CreateRequest(HttpMethod.Post, url, headers, content), token).ConfigureAwait(false);

                using (var stringContentResponse = postResult.Content)
                {
                    result = await stringContentResponse.ReadAsStringAsync().ConfigureAwait(false);

                    if(postResult.IsSuccessStatusCode)
                    {
                        return new ResponseData<T>(JsonConvert.DeserializeObject<T>(result), EResponseCode.Ok);
                    }
                    //Error result
                    if(url == "oauth/token")
                    {
                        var authError = JsonConvert.DeserializeObject<AuthResult>(result);
                        // Auth errors map to Unauthorized, with the server's error code as title
                        // and its description as message.
                        return new ResponseData<T>(EResponseCode.Unauthorized, authError?.Error, authError?.ErrorDescription);
                    }
                    var errors = JsonConvert.DeserializeObject<JsonResultObject>(result);
                    return new ResponseData<T>(EResponseCode.Exception, errors?.Data?.ErrorTitle, errors?.Data?.ErrorMessage);
                }
            }
            catch (UnauthorizedAccessException uae)
            {
                return new ResponseData<T>(EResponseCode.Unauthorized, uae.Message);
            }
            catch (HttpRequestException httpRequestException)
            {
                var baseException = httpRequestException.GetBaseException();
                return new ResponseData<T>(EResponseCode.Exception, baseException.Message);
            }
            catch (TaskCanceledException tcanceledException)
            {
                throw;
            }
            catch (JsonSerializationException jsonException)
            {
                return new ResponseData<T>(EResponseCode.JsonFail, jsonException.Message);
            }
            catch (Exception exc)
            {
                return new ResponseData<T>(EResponseCode.Unknown, exc.Message);
            }
        }

        /// <summary>
        /// Copies Code and ErrorMessage into a result carrying the caller's domainObject; data.Data
        /// is never read. The (code, message) constructor is chosen, so TitleMessage stays null. A
        /// null data throws NullReferenceException.
        /// </summary>
        public IResponseData<TDomain> MapResponseDataToDomain<TDomain, TRemote>(IResponseData<TRemote> data, TDomain domainObject)
        {
            return new ResponseData<TDomain>(data.Code, data.ErrorMessage)
            {
                Data = domainObject
            };
        }

        /// <summary>
        /// Example: a 500 reply gives "Status code: 500" and, on the next line, "Reason: Internal
        /// Server Error".
        /// </summary>
        private string GetResponseMessage(HttpResponseMessage responseMessage)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendFormat("Status code: {0}", (int)responseMessage.StatusCode);
            stringBuilder.Append($"\nReason: {responseMessage.ReasonPhrase}");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Each header value is turned into text with ToString. Headers the request collection
        /// refuses, such as content headers like Content-Type, are retried on the content. With no
        /// content they are dropped without notice.
        /// </summary>
        private HttpRequestMessage CreateRequest(HttpMethod method, string url, Dictionary<string, object> headers, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    var value = header.Value?.ToString();
                    if (!request.Headers.TryAddWithoutValidation(header.Key, value))
                    {
                        request.Content?.Headers.TryAddWithoutValidation(header.Key, value);
                    }
                }
            }
            return request;
        }

        protected Task<IResponseData<T>> PutAsync<T>(string url, Dictionary<string, object> headers = null, HttpContent content = null) where T : new()
        {
            // Delegates with CancellationToken.None.
            return PutAsync<T>(url, CancellationToken.None, headers, content);
        }

        /// <summary>
        /// Same flow as POST without the token-endpoint branch. JSON Content-Type is forced on
        /// non-null content, and the body is read before the status check. Any non-success status
        /// is reported as Exception, with the title and message taken from JsonResultObject.
        /// </summary>
        protected async Task<IResponseData<T>> PutAsync<T>(string url, CancellationToken token, Dictionary<string, object> headers, HttpContent content = null)
        {
            ////OfflineData
            if (!WebServices.HasNetworkConnection())
            {
                return new ResponseData<T>(EResponseCode.NoConnection, LocalizationStrings.E_ConnectionFailed);
            }

            try
            {
                if (content != null)
                {
                    content.Headers.ContentType = new MediaTypeWithQualityHeaderValue("application/json");
                }
                var postResult = await Client.SendAsync(CreateRequest(HttpMethod.Put, url, headers, content), token).ConfigureAwait(false);

                using (HttpContent stringContentResult = postResult.Content)
                {
                    var resultJson = await stringContentResult.ReadAsStringAsync().ConfigureAwait(false);

                    if(postResult.IsSuccessStatusCode)
                    {
                        return new ResponseData<T>(JsonConvert.DeserializeObject<T>(resultJson), EResponseCode.Ok);
                    }
                    var errors = JsonConvert.DeserializeObject<JsonResultObject>(resultJson);
                    return new ResponseData<T>(EResponseCode.Exception, errors?.Data?.ErrorTitle, errors?.Data?.ErrorMessage);
                }
            }
            catch (UnauthorizedAccessException uae)
            {
                return new ResponseData<T>(EResponseCode.Unauthorized, uae.Message);
            }
            catch (HttpRequestException httpRequestException)
            {
                var baseException = httpRequestException.GetBaseException();
                return new ResponseData<T>(EResponseCode.Exception, baseException.Message);
            }
            catch (TaskCanceledException tcanceledException)
            {
                throw;
            }
            catch (JsonSerializationException jsonException)
            {
                return new ResponseData<T>(EResponseCode.JsonFail, jsonException.Message);
            }
            catch (Exception exc)
            {
                return new ResponseData<T>(EResponseCode.Unknown, exc.Message);
            }
        }
    }
}
