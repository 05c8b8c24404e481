/*
 * Fetches a resources document or an image from an absolute URI supplied by the caller, using a
 * retrying HTTP wrapper. Both calls follow the same order: add an Authorization header when a
 * token is present, append the base class's default headers, then send a copy of the list.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Net.Http;
using System.Drawing;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    public class StoreServicesSourceClient : TokenAuthServiceClientBase, IStoreServicesSourceClient 
    {
        public const string AuthorizationHeader = "Authorization";
        public const string ObneZo = "ObneZo";
        /// <summary>
        /// The base gets an empty base URI, so requests go to the caller's full URI.
        /// </summary>
        public StoreServicesSourceClient(IHttpClientWrapper httpClient) : base(String.Empty, httpClient)
        {
        }

        public static IStoreServicesSourceClient CreateDefaultInstance()
        {
            return new StoreServicesSourceClient(HttpClientWrapper.CreateRetryInstance(MediaTypes.ObrotroResources, MediaTypes.ObrotroResources));
        }

        public async Task<ResourcesDto> GetResourcesAsync(string uri, string token, List<KeyValuePair<string, string>> headers)
        {
            try
            {
                // The caller's list is modified in place, so it must not be null, and reusing one
                // list for two calls sends these headers twice. A null or empty token adds no
                // Authorization header; otherwise the value is the scheme constant, a space, then
                // the token.
                if (!string.IsNullOrEmpty(token))
                {
                    headers.Add(new KeyValuePair<string, string>(AuthorizationHeader, $"{ObneZo} {token}"));
                }
                headers.AddRange(this.GetDefaultHeaders(String.Empty));

                // Both media type overrides are None, the same as the interface defaults.
                return await this._httpClient.GetAsync<ResourcesDto>(uri, headers.ToList(), MediaTypes.None, MediaTypes.None);
            }
            catch (Exception e)
            {
                // Rethrows with the original stack trace, so callers see the same exception they
                // would see without the try block.
                throw;
            }
        }

        public async Task<Image> LoadImageAsync(string uri, string token, List<KeyValuePair<string, string>> headers)
        {
            try
            {
                if (!string.IsNullOrEmpty(token))
                {
                    headers.Add(new KeyValuePair<string, string>(AuthorizationHeader, $"{ObneZo} {token}"));
                }
                headers.AddRange(this.GetDefaultHeaders(String.Empty));
                // The response stream is disposed as soon as FromStream returns.
                using (var data = await this._httpClient.GetStreamAsync(uri, headers.ToList(), MediaTypes.Png))
                {
                    return Image.FromStream(data);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
