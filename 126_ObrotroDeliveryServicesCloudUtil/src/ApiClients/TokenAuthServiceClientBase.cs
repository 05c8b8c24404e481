/*
 * Base class for clients that keep a wrapper and an optional base URI. By default it adds no
 * headers, so derived clients supply their own through GetDefaultHeaders.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    public abstract class TokenAuthServiceClientBase : IDisposable
    {
        protected readonly string _baseUri;
        protected readonly IHttpClientWrapper _httpClient;

        /// <summary>
        /// Only httpClient is checked. baseUri may be null or empty.
        /// </summary>
        protected TokenAuthServiceClientBase(string baseUri, IHttpClientWrapper httpClient)
        {
            if (httpClient == null)
            {
                throw new ArgumentNullException("httpClient");
            }

            _baseUri = baseUri;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Returns an empty list, so requests carry no extra headers unless a derived class
        /// overrides this.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, string>> GetDefaultHeaders(string uri)
        {
            return new List<KeyValuePair<string, string>>();
        }

        public void Dispose()
        {
            // Disposes the wrapper given to the constructor.
            _httpClient.Dispose();
        }
    }
}
