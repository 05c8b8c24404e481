/*
 * Fetches an OpenID Connect discovery document over HTTP and deserializes it into an
 * AthenaOidcDiscovery. It uses the HttpClient and JSON Accept header inherited from
 * JsonHttpClient. A non-success status is traced and returns null rather than throwing, so callers
 * such as AthenaOidcDiscovery.FromEndpoint must check for null.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Clients
{
    /// <summary>
    /// Defines an object that can retrieve a Discovery Document.
    /// </summary>
    public class AthenaDiscoveryClientAsync : JsonHttpClient, IAthenaDiscoveryClientAsync
    {
        /// <summary>
        /// Retrieves a Discovery document from a specific endpoint.
        /// </summary>
        public async Task<AthenaOidcDiscovery> GetDiscoveryDocument(string discoveryEndpoint)
        {
            if (String.IsNullOrWhiteSpace(discoveryEndpoint))
            {
                throw new ArgumentNullException("discoveryEndpoint");
            }
            // HttpClient is set to null when the base class is disposed, so a disposed client
            // fails here instead of with a null reference further down.
            if (HttpClient == null)
            {
                throw new InvalidOperationException();
            }
            // ResponseHeadersRead lets the body be streamed straight into the deserializer without
            // being buffered first. Disposing the response ends its use once parsing is done.
            using (var response = await HttpClient.GetAsync(discoveryEndpoint, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Diagnostics.CloudFormsTracer.Tracer.WriteError("[GetDiscoveryDocument] Http Request returned status code: {0}", response.StatusCode);
                    return null;
                }
                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    return AthenaOidcDiscovery.FromJson(stream);
                }
            }
        }
    }
}
