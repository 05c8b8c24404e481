/*
 * Wraps a RestSharp client for a DataStore service. Fixed identity headers are stamped once at
 * construction, while a fresh transaction id, query parameters and credential-derived auth headers
 * are added per call. The constructor validates the credentials and registers default headers,
 * parameters and URL segments. Each public call then builds a RestRequest, adds its own headers,
 * segments, parameters and body, and signs it last through AddCwcAuthHeaderToRequest so the
 * signature covers the finished URI. DoHttpCall and DoFileUploadAsync deserialize a 200 body, map
 * 404 to default(T) and throw the HandleException result otherwise. DoFileDownloadAsync streams
 * the body and reports success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using Newtonsoft.Json;
using RestSharp;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed class RestClient
    {
        /// <summary>
        /// Each call sets this header to a new GUID, and every failure log includes it so a failing
        /// call can be matched to its request.
        /// </summary>
        private const string TransactionIdHeader = "X-XD-TransactionId";
        private const string CustomerIdHeader = "X-XD-CustomerId";
        private const string ControlPlaneIdHeader = "X-XD-ControlPlaneId";
        private const string CallerProcessHeader = "X-XD-CallerProcess";
        private const string CallerHostHeader = "X-XD-CallerHost";
        private const string ApiVersion = "X-Api-Version";
        /// <summary>
        /// Carries the exact absolute URI that was passed to the signing builder, sent alongside
        /// the signed headers.
        /// </summary>
        private const string SignedUrl = "X-XD-SignedUrl";
        private readonly RestSharp.RestClient _client;
        private readonly CWCCredentials _cwcCredentials;
        private readonly ILogInstance _logger;
        /// <summary>
        /// Not readonly because the Serializer property can replace it; each request captures
        /// whatever value is current when the request is built.
        /// </summary>
        private JsonSerializer _serializer;

        /// <summary>
        /// Represents the DataStoreDataStoreRestClient
        /// </summary>
        /// <param name="serverUri">URI of the DataStore server i.e. Uri for the DataStore service</param>
        /// <param name="cwcCredentials">credential for the CWC service</param>
        /// <param name="logger">logger instance</param>
        public RestClient(string serverUri, string controlPlaneId, string customerId, IEnumerable<KeyValuePair<string, string>> defaultUriHeaders, IEnumerable<KeyValuePair<string, string>> defaultUriSegments, IEnumerable<KeyValuePair<string, object>> defaultUriParameters, CWCCredentials cwcCredentials, ILogInstance logger = null, JsonSerializer serializer = null, int connectionLeaseTimeoutSeconds = 15)
        {
            _logger = logger;
            _serializer = serializer ?? new JsonSerializer();
            // cwcCredentials is dereferenced here, so a null argument fails before the credential
            // field is set. A credential with neither ServiceKey nor BearerToken is logged and
            // rejected, which guarantees AddCwcAuthHeaderToRequest starts from a key or a token.
            if (string.IsNullOrEmpty(cwcCredentials.ServiceKey) && string.IsNullOrEmpty(cwcCredentials.BearerToken))
            {
                _logger?.TraceErr("DataStoreClient.RestClient: cwcCredentials missing both ServiceKey and BearerToken.");
                throw new ArgumentException("DataStoreClient.RestClient: cwcCredentials missing both ServiceKey and BearerToken.");
            }

            _cwcCredentials = cwcCredentials;
            // This sets the protocol for the whole process, not only for this client, so other
            // HTTP connections opened through ServicePointManager in the same process are affected
            // too.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            _client = new RestSharp.RestClient(serverUri);
            if (_client != null)
            {
                // Identifies the caller as the executing assembly's name and version, in the form
                // "Name, Version=<assembly version>".
                _client.UserAgent = $"{Assembly.GetExecutingAssembly().GetName().Name}, Version={Assembly.GetExecutingAssembly().GetName().Version}";
                if (defaultUriHeaders != null)
                {
                    foreach (var pair in defaultUriHeaders)
                    {
                        _client.AddDefaultHeader(pair.Key, pair.Value);
                    }

                    // Accept: application/json is registered only when defaultUriHeaders is
                    // non-null, even if that collection is empty.
                    _client.AddDefaultHeader("Accept", "application/json");
                }

                _client.AddDefaultHeader("Accept-Encoding", "gzip, deflate");
                // RestSharp merges default parameters and URL segments into every request built
                // from this client.
                if (defaultUriParameters != null)
                {
                    foreach (var pair in defaultUriParameters)
                    {
                        _client.AddDefaultParameter(pair.Key, pair.Value);
                    }
                }

                if (defaultUriSegments != null)
                {
                    foreach (var pair in defaultUriSegments)
                    {
                        _client.AddDefaultUrlSegment(pair.Key, pair.Value);
                    }
                }

                // Limits how long a pooled connection to this host is reused. With the default of
                // 15 seconds the value is 15 * 1000 = 15000 milliseconds, and the setting applies
                // to the shared ServicePoint for the server URI.
                ServicePointManager.FindServicePoint(new Uri(serverUri)).ConnectionLeaseTimeout = (int)(TimeSpan.FromSeconds(connectionLeaseTimeoutSeconds).TotalMilliseconds);
                // Called last, so these identity headers join the same default header set as the
                // caller's defaults.
                AddXdHeaders(controlPlaneId, customerId);
            }
        }

        /// <summary>
        /// Replacing the serializer affects only requests built afterwards, because each method
        /// copies it into its RestRequest at creation.
        /// </summary>
        public JsonSerializer Serializer
        {
            get { return _serializer; }
            set { _serializer = value; }
        }

        /// <summary>
        /// Downloads a file asynchronously from the server
        /// </summary>
        /// <param name="httpMethod">Http method for this request</param>
        /// <param name="uri">uri for this request</param>
        /// <param name="uriParameters">key-value pair of query parameters for this request. value can be a single parameterized type object, or collection object i.e. [value1, value2, value3].</param>
        /// <param name="outStream">the destination of the file to expect in this api.</param>
        /// <returns>result of the api call </returns>
        public async Task<bool> DoFileDownloadAsync(Method httpMethod, string uri, IDictionary<string, object> uriParameters, Stream outStream)
        {
            try
            {
                // This check sits inside the try, so an empty uri is logged and turned into a
                // false result instead of reaching the caller.
                if (string.IsNullOrEmpty(uri))
                {
                    throw new ArgumentNullException(nameof(uri));
                }

                var request = new RestRequest(uri, httpMethod) { JsonSerializer = _serializer };

                // Xd-Transaction
                var transactionId = Guid.NewGuid().ToString();
                request.AddHeader(TransactionIdHeader, transactionId);

                if (uriParameters != null)
                {
                    // string.Empty is a non-null body marker, so scalar parameters are sent as
                    // query string values, the same as in the upload path.
                    AddParameterToRequest(request, uriParameters, string.Empty);
                }

                // Signing runs after the parameters are added because it builds the final URI,
                // query string included, and signs that exact string.
                if (_cwcCredentials != null)
                {
                    AddCwcAuthHeaderToRequest(request);
                }

                // Copies the response stream into outStream; this method never closes outStream,
                // which remains the caller's to dispose.
                request.ResponseWriter = stream =>
                {
                    stream.CopyTo(outStream);
                };

                var response = await _client.ExecuteTaskAsync(request);
                // Only 200 counts as success. Any other status, including other 2xx codes, is
                // logged with the transaction id and returns false.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }

                _logger?.TraceErr(
                        $"DataStoreRestClient.DoHttpCall: HTTP REST Call failed with StatusCode:{response.StatusCode}-{response.StatusDescription}, " +
                        $"Content:{response.Content}, Xd-Transaction:{transactionId}");
            }
            catch (Exception e)
            {
                // Every exception ends here as a logged message and a false result, including the
                // empty-uri argument error and transport failures.
                _logger?.TraceErr(e.Message);
            }

            return false;
        }

        /// <summary>
        /// Upload a file asynchronously to the server
        /// </summary>
        /// <param name="httpMethod">Http method for this request</param>
        /// <param name="uri">uri for this request</param>
        /// <param name="fileName">the name of the file</param>
        /// <param name="stream">the stream containing the contents of a file to upload</param>
        /// <param name="contentType">the type of contents</param>
        /// <param name="uriParameters">key-value pair of query parameters for this request. value can be a single parameterized type object, or collection object i.e. [value1, value2, value3].</param>
        /// <returns>result of the api call </returns>
        public async Task<T> DoFileUploadAsync<T>(Method httpMethod, string uri, string fileName, Stream stream, string contentType, IDictionary<string, object> uriParameters)
        {
            // This check is outside any try, so unlike the download path the ArgumentNullException
            // reaches the caller.
            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            var request = new RestRequest(uri, httpMethod) { JsonSerializer = _serializer };

            // Xd-Transaction
            var transactionId = Guid.NewGuid().ToString();
            request.AddHeader(TransactionIdHeader, transactionId);

            // stream.Length requires a seekable stream, and Writer copies from the stream's
            // current position. The stream must therefore sit at the start for the written bytes
            // to match ContentLength. Name and FileName both use fileName, so the multipart part
            // is named after the file.
            request.Files.Add(new FileParameter
            {
                ContentLength = stream.Length,
                ContentType = contentType,
                FileName = fileName,
                Name = fileName,
                Writer = stream.CopyTo
            });

            // Forces a multipart/form-data body even when no other form parameters are present.
            request.AlwaysMultipartFormData = true;

            if (uriParameters != null)
            {
                AddParameterToRequest(request, uriParameters, string.Empty);
            }

            if (_cwcCredentials != null)
            {
                AddCwcAuthHeaderToRequest(request);
            }

            var response = await _client.ExecuteTaskAsync(request);
            // A 200 body is deserialized with Newtonsoft's default settings, not with _serializer.
            // A 404 yields default(T), i.e. null for reference types. Any other status, including
            // other 2xx codes, is logged and thrown.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var result = JsonConvert.DeserializeObject<T>(response.Content);
                return result;
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return default(T);
            }

            _logger?.TraceErr(
                    $"DataStoreRestClient.DoHttpCall: HTTP REST Call failed with StatusCode:{response.StatusCode}-{response.StatusDescription}, " +
                    $"Content:{response.Content}, Xd-Transaction:{transactionId}");
            // HandleException builds the thrown exception from the response body, falling back to
            // the status description.
            throw HandleException(response.Content, response.StatusDescription, response.ErrorException);
        }

        /// <summary>
        /// Upload a file asynchronously to the server
        /// </summary>
        /// <param name="httpMethod">Http method for this request</param>
        /// <param name="uri">uri for this request</param>
        /// <param name="filePath">the full path to the upload file</param>
        /// <param name="contentType">the type of contents</param>
        /// <param name="uriParameters">key-value pair of query parameters for this request. value can be a single parameterized type object, or collection object i.e. [value1, value2, value3].</param>
        /// <returns>result of the api call </returns>
        public async Task<T> DoFileUploadAsync<T>(Method httpMethod, string uri, string filePath, string contentType, IDictionary<string, object> uriParameters)
        {
            // FileMode.Open requires the file to exist. The using keeps the file open until the
            // awaited upload finishes and then closes it. The part is named with the file name
            // only, so "/tmp/a.csv" is sent as "a.csv".
            using (var fileStream = new FileStream(filePath, FileMode.Open))
            {
                return await DoFileUploadAsync<T>(httpMethod, uri, Path.GetFileName(filePath), fileStream, contentType, uriParameters);
            }
        }


        /// <summary>
        /// Executes a Datstore call asynchronously by using RestSharp library.
        /// </summary>
        /// <param name="httpMethod">Http method for this request</param>
        /// <param name="uri">uri for this request</param>
        /// <param name="uriHeaders">key-value pair of headers for this request</param>
        /// <param name="uriSegments">key-value pair of url segments that are parameterized</param>
        /// <param name="uriParameters">key-value pair of query parameters for this request. value can be a single parameterized type object, or collection object i.e. [value1, value2, value3].</param>
        /// <param name="requestBody">json body</param>
        /// <param name="requestDataFormat">format of the request body, supported format: text, json, xml</param>
        /// <returns>result of the api call </returns>
        public async Task<T> DoHttpCall<T>(
             Method httpMethod,
            string uri,
            IDictionary<string, string> uriHeaders,
            IDictionary<string, string> uriSegments,
            IDictionary<string, object> uriParameters,
            object requestBody = null,
            DataFormat requestDataFormat = DataFormat.Json)
        {
            if (string.IsNullOrEmpty(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            var request = new RestRequest(uri, httpMethod) { JsonSerializer = _serializer };

            // Per-call headers with a null or empty value are skipped instead of being sent empty.
            if (uriHeaders != null)
            {
                foreach (var uriHeader in uriHeaders)
                {
                    if (!string.IsNullOrEmpty(uriHeader.Value))
                    {
                        request.AddHeader(uriHeader.Key, uriHeader.Value);
                    }
                }
            }

            // Xd-Transaction
            var transactionId = Guid.NewGuid().ToString();
            request.AddHeader(TransactionIdHeader, transactionId);

            // Segments with a null or empty value are skipped, so the request adds no segment
            // value of its own for that key.
            if (uriSegments != null)
            {
                foreach (var uriSegment in uriSegments)
                {
                    if (!string.IsNullOrEmpty(uriSegment.Value))
                    {
                        request.AddUrlSegment(uriSegment.Key, uriSegment.Value);
                    }
                }
            }

            if (uriParameters != null)
            {
                // requestBody decides where scalar parameters go. With a body they are forced into
                // the query string; without one they keep RestSharp's default GetOrPost type,
                // which puts them in the query for GET and in a form body for methods such as
                // POST.
                AddParameterToRequest(request, uriParameters, requestBody);
            }

            if (requestBody != null)
            {
                // The Json branch serializes through the JsonSerializer set on the request when it
                // was created, and Xml uses the request's XML serializer. Any other format sends
                // requestBody as a raw text/plain body.
                if (requestDataFormat == DataFormat.Json)
                {
                    request.RequestFormat = global::RestSharp.DataFormat.Json;
                    request.AddJsonBody(requestBody);
                }
                else if (requestDataFormat == DataFormat.Xml)
                {
                    request.RequestFormat = global::RestSharp.DataFormat.Xml;
                    request.AddXmlBody(requestBody);
                }
                else
                {
                    // For a RequestBody parameter RestSharp uses the parameter name as the content
                    // type, so this body is sent as text/plain.
                    request.AddParameter("text/plain", requestBody, ParameterType.RequestBody);
                }
            }

            // Auth headers are added last so the signed URI includes every segment and query
            // parameter added above.
            if (_cwcCredentials != null)
            {
                AddCwcAuthHeaderToRequest(request);
            }

            var response = await _client.ExecuteTaskAsync(request);
            // Same status handling as the upload path: 200 deserializes, 404 returns default(T),
            // and anything else is logged and thrown.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var result = JsonConvert.DeserializeObject<T>(response.Content);
                return result;
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return default(T);
            }

            _logger?.TraceErr(
                    $"DataStoreRestClient.DoHttpCall: HTTP REST Call failed with StatusCode:{response.StatusCode}-{response.StatusDescription}, " +
                    $"Content:{response.Content}, Xd-Transaction:{transactionId}");
            throw HandleException(response.Content, response.StatusDescription, response.ErrorException);
        }

        /// <summary>
        /// Executes a Datastore call with only query parameters and a JSON payload.
        /// </summary>
        public Task<T> DoHttpCall<T>(Method httpMethod, string uri, IDictionary<string, object> queryParameters = null, object payload = null)
        {
            // Passes null headers and segments and the default Json format. The payload is
            // therefore sent as JSON, and queryParameters go to the query string whenever payload
            // is non-null.
            return DoHttpCall<T>(httpMethod, uri, null, null, queryParameters, payload);
        }

        /// <summary>
        /// Registers identity headers as client defaults so they accompany every request. The
        /// process name and host name are read once here, at construction, not per call.
        /// </summary>
        private void AddXdHeaders(string controlPlaneId, string customerId)
        {
            if (!string.IsNullOrEmpty(controlPlaneId))
            {
                _client.AddDefaultHeader(ControlPlaneIdHeader, controlPlaneId);
            }

            // A null or empty customerId is sent as "root"; for example, customerId "" gives
            // X-XD-CustomerId: root.
            _client.AddDefaultHeader(CustomerIdHeader, string.IsNullOrEmpty(customerId) ? "root" : customerId);
            _client.AddDefaultHeader(ApiVersion, "V1_1");
            _client.AddDefaultHeader(CallerProcessHeader, Process.GetCurrentProcess().ProcessName);
            _client.AddDefaultHeader(CallerHostHeader, Dns.GetHostName());
        }

        /// <summary>
        /// Array values expand into repeated keys, so ("id", new[] { 1, 2 }) becomes id=1&amp;id=2.
        /// Only true arrays expand; a List&lt;T&gt; is added as one value, and a null value is
        /// added as a single parameter. requestBody serves only as a flag for where scalar values
        /// go.
        /// </summary>
        private static void AddParameterToRequest(IRestRequest request, IDictionary<string, object> uriParameters, object requestBody)
        {
            foreach (var parameter in uriParameters)
            {
                if (parameter.Value != null && parameter.Value.GetType().IsArray)
                {
                    foreach (var value in parameter.Value as Array)
                    {
                        request.AddParameter(parameter.Key, value, ParameterType.QueryString);
                    }
                }
                else
                {
                    if (requestBody != null)
                    {
                        request.AddParameter(parameter.Key, parameter.Value, ParameterType.QueryString);
                    }
                    else
                    {
                        request.AddParameter(parameter.Key, parameter.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Picks one credential form in priority order: service name plus key (with instance id),
        /// then a key alone, then a bearer token. The constructor's check means a key or a token
        /// was present when the client was built.
        /// </summary>
        private void AddCwcAuthHeaderToRequest(IRestRequest request)
        {
            CwsRequestSettings settings;
            if (!string.IsNullOrEmpty(_cwcCredentials.ServiceName) && !string.IsNullOrEmpty(_cwcCredentials.ServiceKey))
            {
                settings = new CwsRequestSettings
                {
                    ServiceKeyParameters = new ServiceKeyParameters
                    {
                        InstanceId = _cwcCredentials.InstanceId,
                        ServiceName = _cwcCredentials.ServiceName,
                        SigningKey = _cwcCredentials.ServiceKey
                    }
                };
            }
            else if (!string.IsNullOrEmpty(_cwcCredentials.ServiceKey))
            {
                settings = new CwsRequestSettings
                {
                    ServiceKeyParameters = new ServiceKeyParameters(),
                    ServiceKey = _cwcCredentials.ServiceKey
                };
            }
            else if (!string.IsNullOrEmpty(_cwcCredentials.BearerToken))
            {
                settings = new CwsRequestSettings
                {
                    ServiceKeyParameters = new ServiceKeyParameters(),
                    BearerToken = _cwcCredentials.BearerToken
                };
            }
            else
            {
                throw new ArgumentException();
            }

            var builder = new CwsRequestBuilder(settings);
            // The URI is built from the client and request as they stand at this point, so
            // anything added to the request after this call is not covered by the signature.
            var uri = _client.BuildUri(request).AbsoluteUri;
            var headers = builder.GetHeaders(uri);
            foreach (KeyValuePair<string, string> header in headers)
            {
                request.AddHeader(header.Key, header.Value);
            }

            request.AddHeader(SignedUrl, uri);
        }

        /// <summary>
        /// Prefers the service's JSON error body. Content {"ErrorType":"X","Message":"Y"} produces
        /// Exception("X") wrapping Exception("Y", restException). Empty or unparsable content
        /// yields Exception(desc, restException).
        /// </summary>
        private static Exception HandleException(string content, string desc, Exception restException)
        {
            DatastoreException datastoreException = null;
            if (!string.IsNullOrEmpty(content))
            {
                // Parse failures are swallowed so that a non-JSON error body falls back to the
                // status description; a body of "null" also deserializes to null and takes the
                // same fallback.
                try
                {
                    datastoreException = JsonConvert.DeserializeObject<DatastoreException>(content);
                }
                catch
                {
                }
            }

            if (datastoreException == null)
            {
                return new Exception(desc, restException);
            }

            return new Exception(datastoreException.ErrorType, new Exception(datastoreException.Message, restException));
        }

        /// <summary>
        /// Shape of the service's error body; only ErrorType and Message feed into the thrown
        /// exception.
        /// </summary>
        private class DatastoreException
        {
            public string Message { get; set; }

            public string Source { get; set; }

            public string ErrorType { get; set; }

            public string ExceptionType { get; set; }

            public string ExceptionMessage { get; set; }

            public string StackTrace { get; set; }
        }
    }
}
