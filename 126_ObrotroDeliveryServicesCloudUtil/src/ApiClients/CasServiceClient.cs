/*
 * Sends signed JSON POST requests to full caller-supplied URLs: one fetches enablement
 * configuration, one sends a registration notification and one posts an event with a bearer-style
 * token. Each method builds its headers with GetDefaultHeaders from CcServiceClientBase for the
 * exact URL it calls, then attaches them to an HttpRequestMessage.
 * GetEnablementConfigurationDataAsync goes through the injected wrapper. The other two calls each
 * create and dispose their own one-minute client. CreateDefaultInstance hands every instance the
 * same lazily created static wrapper, and the static _timeout in effect at the first access fixes
 * that wrapper's timeout.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Auth;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Extensions;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    /// <summary>
    /// Client for the CAS '.well-known' APIs.
    /// </summary>
    public interface ICasServiceClient
    {
        /// <summary>
        /// Gets the enablment configuration data.
        /// </summary>
        /// <param name="url">The base URL with the [CAS URL].</param>
        /// <param name="ticketParams">The CAS ticket params.</param>
        /// <returns>The enablement result containing either configuration or error data.</returns>
        Task<CcCasEnablementResult> GetEnablementConfigurationDataAsync(string url, CcCasTicketParams ticketParams);

        /// <summary>
        /// Sends a CAS registration notification.
        /// </summary>
        /// <param name="url"></param>
        /// <param name="registrationNotification">The notification to send.</param>
        /// <returns></returns>
        Task<CcCasRegistrationNotificationResult> SendRegistrationNotificationAsync(string url, CcCasRegistrationNotification registrationNotification);

        /// <summary>
        /// Sends a CAS event to event hub.
        /// </summary>
        /// <param name="eventHubUrl"></param>
        /// <param name="eventHubToken"></param>
        /// <param name="casEvent">The event to send.</param>
        /// <returns></returns>
        Task<CcCasEventResult> SendCasEventWithPayloadAsync(string eventHubUrl, string eventHubToken, CcCasEventParams casEvent);
    }

    /// <summary>
    /// Client for the CAS '.well-known' APIs.
    /// </summary>
    public class CasServiceClient : CcServiceClientBase, ICasServiceClient
    {
        /// <summary>
        /// Shared by all instances. Only CreateDefaultInstance writes it, and it is read just once,
        /// when the lazy wrapper is first created.
        /// </summary>
        private static TimeSpan? _timeout;
        /// <summary>
        /// If no timeout was ever set, none is passed and the client keeps its own default.
        /// </summary>
        private static readonly Lazy<IHttpClientWrapper> StaticHttpClient =
            new Lazy<IHttpClientWrapper>(() => CreateHttpClient(_timeout));

        /// <summary>
        /// Uses the base constructor without a base URI, so _baseUri is empty and every method here
        /// must receive an absolute URL.
        /// </summary>
        public CasServiceClient(IHttpClientWrapper httpClient, IServiceKeyGenerator serviceKeyGenerator) : base(httpClient, serviceKeyGenerator)
        {
        }

        /// <summary>
        /// Creates an instance of a <see cref="CasServiceClient" />.
        /// </summary>
        /// <param name="serviceName">The name of the CCCP service.</param>
        /// <param name="privateKey">The private key linked to the service public key defined in the trust service.</param>
        /// <param name="serviceInstanceId">Service instance ID if the service registered is instance specific.</param>
        /// <param name="timeout">HTTP call timeout.</param>
        /// <returns>A CAS service instance.</returns>
        public static ICasServiceClient CreateDefaultInstance(string serviceName, string privateKey, string serviceInstanceId = null, TimeSpan? timeout = null)
        {
            // A null timeout leaves any earlier stored value in place.
            if (timeout != null)
            { 
                // This only matters before the first StaticHttpClient.Value access. If the first
                // call passes 30 seconds and a later call passes 5 seconds, both instances still
                // use the 30-second client.
                _timeout = timeout.Value;
            }
            
            // Each instance gets its own key generator but the same static wrapper. Dispose in the
            // base class disposes that wrapper, which affects every other instance built here.
            return new CasServiceClient(
                StaticHttpClient.Value,
                new CcServiceKeyGenerator(
                    new AuthAccessCredentials() { ServiceName = serviceName, ServiceInstanceId = serviceInstanceId, PrivateKey = privateKey }));
        }

        /// <inheritdoc />
        public async Task<CcCasEnablementResult> GetEnablementConfigurationDataAsync(string requestUrl, CcCasTicketParams ticketParams)
        {
            // The literal, case-sensitive "[deviceid]" token is replaced in every place it
            // appears. For example, ".../[deviceid]/x" with deviceId "d1" becomes ".../d1/x".
            var requestUrlIncludingDeviceId = requestUrl.Replace("[deviceid]", ticketParams.deviceId);
            // The service key is computed over the URL after substitution, so it matches the URI
            // actually requested. ToList fixes the generated transaction ID once.
            var headers = GetDefaultHeaders(requestUrlIncludingDeviceId).ToList();
            // The using block disposes the request and its JSON content only after the response
            // body has been read below.
            using (var request = new HttpRequestMessage
                                    {
                                        RequestUri = new Uri(requestUrlIncludingDeviceId),
                                        Method = HttpMethod.Post,
                                        Content =
                                            new ObjectContent<CcCasTicketParams>(ticketParams, new JsonMediaTypeFormatter())
                                    })
            {
                request.AddHeaders(headers);
                // Sends through the injected wrapper, which is the shared static one when the
                // instance came from CreateDefaultInstance.
                HttpResponseMessage response = await _httpClient.SendAsync(request);

                // Any 2xx status takes this branch. The status code is returned in both branches.
                if (response.IsSuccessStatusCode)
                {
                    var configuration = await response.Content.ReadAsAsync<CcCasEnablementConfiguration>();
                    return
                        new CcCasEnablementResult
                        {
                            CasStatusCode = response.StatusCode,
                            EnablementConfiguration = configuration
                        };
                }
                else
                {
                    // A non-success body is parsed as an error object, so exactly one of
                    // EnablementConfiguration or EnablementError is set on the result.
                    var casError = await response.Content.ReadAsAsync<CcCasEnablementError>();
                    return
                        new CcCasEnablementResult
                        {
                            CasStatusCode = response.StatusCode,
                            EnablementError = casError
                        };
                }
            }
        }

        /// <inheritdoc />
        public async Task<CcCasRegistrationNotificationResult> SendRegistrationNotificationAsync(string url, CcCasRegistrationNotification registrationNotification)
        {
            var headers = GetDefaultHeaders(url).ToList();
            using (var request = new HttpRequestMessage
                                 {
                                     RequestUri = new Uri(url),
                                     Method = HttpMethod.Post,
                                     Content =
                                         new ObjectContent<CcCasRegistrationNotification>(registrationNotification, new JsonMediaTypeFormatter())
                                 })
            {
                request.AddHeaders(headers);
                // This is a separate client with a fixed one-minute timeout, created and disposed
                // on every call. The static _timeout has no effect here.
                using (var httpClient = HttpClientWrapper.CreateDefaultInstance(MediaTypes.Json, MediaTypes.Json, TimeSpan.FromMinutes(1)))
                {
                    HttpResponseMessage response = await httpClient.SendAsync(request);
                    // The caller gets only "success" or "failure". The response status and body
                    // are not passed on.
                    if (response.IsSuccessStatusCode)
                    {
                        return
                            new CcCasRegistrationNotificationResult
                                {
                                    Status = "success"
                                };
                    }

                    return
                        new CcCasRegistrationNotificationResult
                            {
                                Status = "failure"
                            };
                }
            }
        }

        /// <inheritdoc />
        public async Task<CcCasEventResult> SendCasEventWithPayloadAsync(string eventHubUrl, string eventHubToken, CcCasEventParams casEvent)
        {
            var headers = GetDefaultHeaders(eventHubUrl).ToList();
    
            using (var request = new HttpRequestMessage
            {
                RequestUri = new Uri(eventHubUrl),
                Method = HttpMethod.Post
            })
            {
                // The JSON content is set after construction. The effect is the same as setting it
                // in the initializer.
                request.Content = new ObjectContent<CcCasEventParams>(casEvent, new JsonMediaTypeFormatter());
                request.AddHeaders(headers);
                // AddHeaders has already set Authorization to the CWSAuth value. This line
                // replaces it with eventHubToken, while the locale and transaction headers stay.
                // The token must be in the "scheme parameter" form that Parse accepts, or Parse
                // throws FormatException.
                request.Headers.Authorization = AuthenticationHeaderValue.Parse(eventHubToken);

                using (var httpClient = HttpClientWrapper.CreateDefaultInstance(MediaTypes.Json, MediaTypes.Json, TimeSpan.FromMinutes(1)))
                {
                    HttpResponseMessage response = await httpClient.SendAsync(request);

                    // Only the status code is returned, whether or not the call succeeded, and the
                    // body is never read.
                    return
                        new CcCasEventResult
                            {
                                CasStatusCode = response.StatusCode
                            };
                }
            }
        }

        /// <summary>
        /// Passes the timeout through unchanged, so a null timeout leaves the wrapper's default in
        /// place.
        /// </summary>
        private static IHttpClientWrapper CreateHttpClient(TimeSpan? timeout)
        {
            return
                HttpClientWrapper.CreateDefaultInstance(
                    MediaTypes.Json,
                    MediaTypes.Json,
                    timeout);
        }
    }
}
