/*
 * Downloads a JSON Web Key Set from a given endpoint and parses it into JsonWebKeys, streaming the
 * response body straight into the deserializer. JsonWebKeys.FromEndpoint reaches this class
 * through the service locator. A non-success status is traced and returns null instead of
 * throwing.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Clients
{
    #region JwksClientAsync

    /// <summary>
    /// Defines an object that Gets a Json Web Key Set.
    /// </summary>
    public class JwksClientAsync : JsonHttpClient, IJwksClientAsync
    {
        #region IJwksClientAsync

        /// <summary>
        /// Sends a Get Request to the Jwks endpoint.
        /// </summary>
        public async Task<JsonWebKeys> GetJwks(string jwksEndpoint)
        {
            if (string.IsNullOrWhiteSpace(jwksEndpoint))
            {
                throw new ArgumentNullException("jwksEndpoint");
            }

            // HttpClient is null after the base class is disposed, so use after disposal throws
            // here.
            if (HttpClient == null)
            {
                throw new InvalidOperationException();
            }

            // With headers-only completion the body is read from the network as FromJson consumes
            // it. The response is disposed once parsing finishes.
            using (var response = await HttpClient.GetAsync(jwksEndpoint, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Diagnostics.CloudFormsTracer.Tracer.WriteError("[GetJwks] Http Request returned status code: {0}", response.StatusCode);
                    return null;
                }
                using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    return JsonWebKeys.FromJson(stream);
                }
            }
        }
        #endregion
    }

    #endregion
}
