/*
 * Sends HTTP requests to delivery services using a retry count and timeout shared by the whole
 * process. Initialize must run first, because the URL-based ReceiveResponse and
 * ReceiveResponseAsync throw until it has. Each of these builds an HttpWebRequest through
 * CreateRequest, which gets the request from ProxyingWebRequest and fills in the method, headers,
 * cookies and body. It then passes the request to the retry loop and wraps the result in
 * WebResponseWrapper, which reads the body lazily. FormatPostBody builds url-encoded form bodies
 * that callers can pass in as string request data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Obrotro.DeliveryServicesClients.Utilities
{
    public class HttpRequestParameters
    {
        public const string POST = "POST";
        public const string GET = "GET";
        public const string ACCEPT_ALL = "*/*";

        public string ContentType       { get; set; }
        public string Accept            { get; set; }
        public string Method            { get; set; }
        public IEnumerable<KeyValuePair<string, string>> ExtraHeaders { get; set; }
    }

    public static class HttpHelpers
    {
        public const string AuthenticateHeader = "WWW-Authenticate";
        public const string AuthorizationHeader = "Authorization";
        public const string AcceptLanguageHeader = "Accept-Language";
        public const string ExplicitAuthProtocolHeader = "X-Obrotro-ExplicitAuthProtocol";

        public const string ExplicitFormsProtocolName = "ExplicitForms";
        public const string GenericFormsProtocolName = "Forms-";
        public const string GatewayLogonWithoutPasswordHeader = "X-Obrotro-GatewayLoginWithoutPassword";
        public const string CustomFormsProtocolName = "CustomForms";
        public const string ObrotroAGProtocolName = "GallaVik";
        public const string MireTorProtocolName = "MireTor";
        public const string HttpBasicProtocolName = "HttpBasic";
        public const string TextPlainMimeType = "text/plain";
        public const string WWWFormMimeType = "application/x-www-form-urlencoded";
        public const string ObneZo = "ObneZo";
        public const string HttpBasicAuth = "Basic";

        /// <summary>
        /// Counts total tries, not extra retries: 2 means one first try and one retry. Shared by
        /// every request in the process.
        /// </summary>
        private static int _attempts = 2;
        /// <summary>
        /// Per-attempt timeout in milliseconds. It is applied when a request is built and again in
        /// the retry loop.
        /// </summary>
        private static int _timeout = 60000;
        /// <summary>
        /// Initialize sets this even when neither value passes its check, and the defaults above
        /// then stay in force.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// Initialize the HttpHelpers by setting the Timeout and Attempts
        /// </summary>
        /// <param name="attempts">The number of attempts to retry a failed request</param>
        /// <param name="timeout">The timeout per attempt.</param>
        public static void Initialize(int attempts, TimeSpan timeout)
        {
            // Zero or negative counts are ignored, and the previous value is kept.
            if (attempts > 0)
            {
                HttpHelpers._attempts = attempts;
            }

            // Timeouts of one second or less are ignored. Example: TimeSpan.FromSeconds(30) stores
            // 30000.
            if (timeout > TimeSpan.FromSeconds(1))
            {
                HttpHelpers._timeout = (int)timeout.TotalMilliseconds;
            }
            _initialized = true;
        }

        /// <summary>
        /// Thrown by the URL-based entry points when Initialize has not run yet.
        /// </summary>
        public class HttpHelpersNotInitializedException : Exception
        {
            public HttpHelpersNotInitializedException() : base("HttpHelpers has not been initialized.")
            {
            }
        }

        #region receive
        public static WebResponseWrapper ReceiveResponse(string url, string token, HttpRequestParameters options, object requestData, CookieContainer cookieContainer = null, bool overrideLoopback = false)
        {
            if (!_initialized)
            {
                throw new HttpHelpersNotInitializedException();
            }

            // Any body is written during CreateRequest, before the response is requested.
            var request = CreateRequest(url, token, options, requestData, cookieContainer, overrideLoopback);
            var response = ReceiveResponse(request);
            return new WebResponseWrapper(response);
        }

        public async static Task<WebResponseWrapper> ReceiveResponseAsync(string url, string token, HttpRequestParameters options, object requestData, CookieContainer cookieContainer = null, bool overrideLoopback = false)
        {
            if (!_initialized)
            {
                throw new HttpHelpersNotInitializedException();
            }

            var request = CreateRequest(url, token, options, requestData, cookieContainer, overrideLoopback);
            var response = await ReceiveResponseAsync(request);
            return new WebResponseWrapper(response);
        }

        /// <summary>
        /// Send the given HttpRequest and wait for the HttpWebResponse to be received.
        /// </summary>
        /// <param name="req">The HttpRequest being sent</param>
        /// <returns>The received HttpWebReply</returns>
        public static HttpWebResponse ReceiveResponse(HttpWebRequest req)
        {
            // Set here as well, so requests built outside CreateRequest also use the configured
            // timeout.
            req.Timeout = _timeout;

            int numTries = 0;

            while (true)
            {
                try
                {
                    var response = req.GetResponse() as HttpWebResponse;
                    return response;
                }
                catch (Exception ex)
                {
                    // The URL is attached to every exception before its type is checked, so
                    // non-web exceptions also carry it when rethrown.
                    ex.Data["Url"] = req.RequestUri.ToString();

                    var webEx = ex as WebException;

                    if (webEx == null)
                        throw;

                    webEx.Data["ExceptionStatus"] = webEx.Status;

                    // Network-level failures are retried on the same request object; any other
                    // status leaves the loop at once. Trace with the default of 2: the first
                    // failure makes numTries 1 and loops, and the second makes it 2 and rethrows
                    // that second exception.
                    switch (webEx.Status)
                    {
                        case WebExceptionStatus.NameResolutionFailure:
                        case WebExceptionStatus.ConnectFailure:
                        case WebExceptionStatus.ReceiveFailure:
                        case WebExceptionStatus.SendFailure:
                        case WebExceptionStatus.PipelineFailure:
                        case WebExceptionStatus.RequestCanceled:
                        case WebExceptionStatus.ConnectionClosed:
                        case WebExceptionStatus.KeepAliveFailure:
                        case WebExceptionStatus.Timeout:
                        case WebExceptionStatus.ProxyNameResolutionFailure:
                        case WebExceptionStatus.UnknownError:
                            numTries++;
                            if (numTries >= _attempts)
                                throw;
                            break;
                        default:
                            // A failure carrying a 200 or 300 status is returned as a normal
                            // response so the caller can read its body. Any other status is
                            // recorded under "ResponseStatus" and the exception is rethrown.
                            var response = webEx.Response as HttpWebResponse;
                            if (response != null)
                            {
                                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.MultipleChoices)
                                {
                                    // Any other problem apart from no data, and we throw the error.  If HttpStatusCode.OK is returned as the errorCode but a non-null response needs to be ignored,
                                    // it will be dealt with further up the pipeline, not here.
                                    return response;
                                }

                                ex.Data["ResponseStatus"] = response.StatusCode;
                            }
                            throw;
                    }
                }
            }
        }

        /// <summary>
        /// Send the given HttpRequest and wait for the HttpWebResponse to be received.
        /// </summary>
        /// <param name="req">The HttpRequest being sent</param>
        /// <returns>The received HttpWebReply</returns>
        public static async Task<HttpWebResponse> ReceiveResponseAsync(HttpWebRequest req)
        {
            // Uses the same retry and status handling as the synchronous version but calls
            // GetResponseAsync. A change to either loop has to be made in both.
            req.Timeout = _timeout;

            int retryCount = 0;

            while (true)
            {
                try
                {
                    var response = await req.GetResponseAsync() as HttpWebResponse;

                    return response;
                }
                catch (Exception ex)
                {
                    ex.Data["Url"] = req.RequestUri.ToString();
                    var webEx = ex as WebException;

                    if (webEx == null)
                        throw;

                    webEx.Data["ExceptionStatus"] = webEx.Status;

                    switch (webEx.Status)
                    {
                        case WebExceptionStatus.NameResolutionFailure:
                        case WebExceptionStatus.ConnectFailure:
                        case WebExceptionStatus.ReceiveFailure:
                        case WebExceptionStatus.SendFailure:
                        case WebExceptionStatus.PipelineFailure:
                        case WebExceptionStatus.RequestCanceled:
                        case WebExceptionStatus.ConnectionClosed:
                        case WebExceptionStatus.KeepAliveFailure:
                        case WebExceptionStatus.Timeout:
                        case WebExceptionStatus.ProxyNameResolutionFailure:
                        case WebExceptionStatus.UnknownError:
                            retryCount++;
                            if (retryCount >= _attempts)
                                throw;
                            break;
                        default:
                            var response = webEx.Response as HttpWebResponse;
                            if (response != null)
                            {
                                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.MultipleChoices)
                                {
                                    // Any other problem apart from no data, and we throw the error.  If HttpStatusCode.OK is returned as the errorCode but a non-null response needs to be ignored,
                                    // it will be dealt with further up the pipeline, not here.
                                    return response;
                                }
                                ex.Data["ResponseStatus"] = response.StatusCode;
                            }

                            throw;
                    }
                }
            }
        }
        #endregion

        private static HttpWebRequest CreateRequest(string url, string token, HttpRequestParameters options, 
                                                    object requestData, CookieContainer cookieContainer, bool overrideLoopback)
        {
            // Loopback rewriting and the choice of debugging proxy happen inside
            // ProxyingWebRequest.Create. A null result is returned as it is, without any of the
            // settings below.
            var request = ProxyingWebRequest.Create(url, overrideLoopback);
            var encoding = new UTF8Encoding(false);

            if (request != null)
            {
                request.Timeout = _timeout;

                request.Method = !string.IsNullOrEmpty(options.Method) ? options.Method : HttpRequestParameters.POST;
                request.Accept = !string.IsNullOrEmpty(options.Accept) ? options.Accept : HttpRequestParameters.ACCEPT_ALL;
                if (!string.IsNullOrEmpty(options.ContentType))
                {
                    request.ContentType = options.ContentType;
                }
                // Redirects are not followed, so a 3xx reply reaches the caller instead of
                // triggering a request to the new location.
                request.AllowAutoRedirect = false;

                // Accept-Language carries the current user's browser languages, or "en" when no
                // request is in progress.
                request.Headers.Add(HttpHelpers.AcceptLanguageHeader, RequestLanguages.GetUserLanguages());

                // The browser's user agent is passed on only inside an ASP.NET request that has
                // one.
                if (HttpContext.Current != null && !string.IsNullOrEmpty(HttpContext.Current.Request.UserAgent))
                {
                    request.UserAgent = HttpContext.Current.Request.UserAgent;
                }

                if (!string.IsNullOrEmpty(token))
                {
                    // The header is sent as "Authorization: ObneZo <token>".
                    request.Headers.Add(AuthorizationHeader, String.Format("{0} {1}", ObneZo, token));
                }

                // Extra headers are added with Add, so for a name already present, such as
                // Accept-Language, the value is appended rather than replacing the old one.
                if (options.ExtraHeaders != null)
                {
                    foreach (var pair in options.ExtraHeaders)
                    {
                        request.Headers.Add(pair.Key, pair.Value);
                    }
                }

                // A shared container sends cookies set by one reply on later requests that use the
                // same container.
                if (cookieContainer != null)
                {
                    request.CookieContainer = cookieContainer;
                }

                if (requestData != null)
                {
                    using (var sw = request.GetRequestStream())
                    {
                        // Only a string with a text/plain or form-urlencoded content type is sent
                        // as it is. Any other object, including a string with a different content
                        // type or none, is serialized to XML first. Example: a string sent with
                        // application/xml goes out wrapped in a string XML element.
                        bool isPlainText = requestData is string
                                        && options.ContentType != null
                                        && (
                                                options.ContentType.Contains(TextPlainMimeType)
                                                ||
                                                    options.ContentType.Contains(WWWFormMimeType)
                                           );

                        // Both paths encode the body as UTF-8 without a byte-order mark.
                        var data = isPlainText ? encoding.GetBytes((string)requestData) : encoding.GetBytes(Serialization.SerializeToXml(requestData));
                        sw.Write(data, 0, data.Length);
                    }
                }
                else if (request.Method == HttpRequestParameters.POST)
                {
                    // A POST with no body gets an explicit zero length. The method comparison is
                    // an exact, case-sensitive match, and other methods are left as they are.
                    request.ContentLength = 0;
                }
            }

            return request;
        }

        /// <summary>
        /// Builds an application/x-www-form-urlencoded body with keys and values URL-encoded, in
        /// the dictionary's enumeration order. Example: {"a": ["1", "2"], "b": []} gives
        /// "a=1&amp;a=2&amp;b=".
        /// </summary>
        public static string FormatPostBody(IDictionary<string, List<string>> postParams)
        {
            var sb = new StringBuilder();

            foreach (var param in postParams)
            {
                // The separator goes before every parameter after the first, so no trailing "&" is
                // produced.
                if (sb.Length > 0)
                {
                    sb.Append("&");
                }
                for (int i = 0; i < param.Value.Count; i++)
                {
                    sb.Append(HttpUtility.UrlEncode(param.Key));
                    sb.Append("=");
                    sb.Append(HttpUtility.UrlEncode(param.Value[i]));

                    // Multiple values of one key become repeated key=value pairs joined by "&".
                    if (i < param.Value.Count - 1)
                    {
                        sb.Append("&");
                    }

                }
                // No values are added in this case so still need to add the parameter
                if (param.Value.Count <= 0)
                {
                    sb.Append(HttpUtility.UrlEncode(param.Key));
                    sb.Append("=");
                }
            }

            return sb.ToString();
        }
    }
}
