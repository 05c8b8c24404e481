/*
 * Fetches a JSON Web Key Set from a given endpoint as a JsonWebKeys object through an
 * HttpClientWrapper set to JSON in both directions. The parameterless constructor uses a plain
 * handler; the other lets a caller, such as a test using MockHandler, supply its own.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Jwks;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients
{
    public class JwksClientAsync : IJwksClientAsync
    {
        private readonly HttpClientWrapper httpClient;

        public JwksClientAsync()
        {
            httpClient = HttpClientWrapper.CreateDefaultInstance(MediaTypes.Json, MediaTypes.Json);
        }

        public JwksClientAsync(HttpMessageHandler messageHandler)
        {
            httpClient = new HttpClientWrapper(messageHandler, MediaTypes.Json, MediaTypes.Json);
        }

        public async Task<JsonWebKeys> GetJwks(string jwksEndpoint)
        {
            try
            {
                return await httpClient.GetAsync<JsonWebKeys>(jwksEndpoint, null).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Rethrows unchanged, so callers see the wrapper's HttpClientRequestException or
                // HttpRequestException as is.
                throw;
            }
        }
    }
}
