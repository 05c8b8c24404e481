/*
 * Sends authenticated JSON GET requests through one HttpClient that lives as long as the instance.
 * Each GetAsync call first signs a CWS service key for its exact target URI and stores it as the
 * client's default Authorization header. It then sends the request and deserializes the body into
 * T with DataContractJsonSerializer. Dispose releases the HttpClient and clears the property,
 * after which SetAuthorization throws InvalidOperationException.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.ServiceRuntime.ApiClient.Security;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    /// <summary>
    /// Performs http requests using CWS service keys
    /// </summary>
    public class CwsJsonHttpClient : IDisposable
    {
        public CwsJsonHttpClient()
        {
            // The JSON Accept header is added once here and is then sent on every request from
            // this client.
            HttpClient = new HttpClient();
            HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Authorizes the specified HTTP client.
        /// </summary>
        /// <param name="serviceKeyParameters">The service key parameters.</param>
        /// <param name="targetUri">The target URI.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        protected void SetAuthorization(ServiceKeyParameters serviceKeyParameters, string targetUri)
        {
            // HttpClient is null only after Dispose, so this check catches use of a disposed
            // instance.
            if(HttpClient == null)
            {
                throw new InvalidOperationException();
            }

            // Create a service key
            var serviceKeyHandler = new CwsServiceKeyHandler(serviceKeyParameters.SigningKey.GetValueOrDefault(null));
            var serviceKey = serviceKeyHandler.CreateKey(new CwsServiceKeyDescriptor
            {
                ServiceName = serviceKeyParameters.ServiceName.GetValueOrDefault(null), 
                InstanceId = serviceKeyParameters.InstanceId.GetValueOrDefault(null),
                TargetUrl = targetUri
            });

            // Create authentication header
            var cwsAuthorizationHeaderDescriptor = new CwsAuthorizationHeaderDescriptor(null, serviceKey);

            // Set authorization
            HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("CWSAuth", cwsAuthorizationHeaderDescriptor.Parameters);
        }

        #region Synchronize Http Invocations

        /// <summary>
        /// Attempts a get request
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="serviceKeyParams">Header authorization.</param>
        /// <returns>
        /// Result.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">uri</exception>
        public async Task<T> GetAsync<T>(string uri, ServiceKeyParameters serviceKeyParams)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException("uri");
            }

            CloudFormsTracer.Tracer.WriteVerbose("[CwsGetAsync] From: " + uri);
            SetAuthorization(serviceKeyParams, uri);

            // Issue get request
            using (var response = await HttpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    CloudFormsTracer.Tracer.WriteError(string.Format("[CwsGetAsync] Failure return code: {0} from identity service request: {1}", response.StatusCode, uri));
                    // A non-success status yields default(T), which is null for reference types,
                    // instead of an exception; callers must check for it.
                    return default(T);
                }

                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    // UseSimpleDictionaryFormat reads JSON objects into dictionary members, with
                    // the property names as keys.
                    var ser = new DataContractJsonSerializer(typeof (T), new DataContractJsonSerializerSettings {UseSimpleDictionaryFormat = true});
                    var identityResult = (T)ser.ReadObject(stream);
                    return identityResult;
                }
            }
        }
        #endregion

        #region IDisposable members

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // There is only managed cleanup, so a call with false does nothing.
            if (!disposing)
            {
                return;
            }

            // A second Dispose finds HttpClient null and returns.
            if(HttpClient == null)
            {
                return;
            }

            HttpClient.Dispose();
            HttpClient = null;
        }

        public HttpClient HttpClient { get; private set; }
        #endregion
    }
}
