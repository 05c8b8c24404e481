/*
 * Holds the HTTP wrapper, key generator and optional base URI shared by service clients, and
 * builds the three default headers each request carries. Derived clients call GetDefaultHeaders
 * with the exact URI they request and then send with _httpClient. Dispose releases the wrapper.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Auth;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    /// <summary>
    /// Client to communicate with a specific CC backend service.
    /// </summary>
    public abstract class CcServiceClientBase : IDisposable
    {
        /// <summary>
        /// Empty when the two-argument constructor was used. Derived clients then take full URLs
        /// per call.
        /// </summary>
        protected readonly string _baseUri;
        protected readonly IHttpClientWrapper _httpClient;
        protected readonly IServiceKeyGenerator _serviceKeyGenerator;

        protected CcServiceClientBase(string baseUri, IHttpClientWrapper httpClient, IServiceKeyGenerator serviceKeyGenerator)
        {
            // An empty string is rejected here as well as null, both with ArgumentNullException.
            if (String.IsNullOrEmpty(baseUri))
            {
                throw new ArgumentNullException("baseUri");
            }

            if (httpClient == null)
            {
                throw new ArgumentNullException("httpClient");
            }

            if (serviceKeyGenerator == null)
            {
                throw new ArgumentNullException("serviceKeyGenerator");
            }

            _baseUri = baseUri;
            _httpClient = httpClient;
            _serviceKeyGenerator = serviceKeyGenerator;
        }

        protected CcServiceClientBase(IHttpClientWrapper httpClient, IServiceKeyGenerator serviceKeyGenerator)
        {
            if (httpClient == null)
            {
                throw new ArgumentNullException("httpClient");
            }

            if (serviceKeyGenerator == null)
            {
                throw new ArgumentNullException("serviceKeyGenerator");
            }

            // Unlike the three-argument constructor, this one has no base URI to validate.
            _baseUri = String.Empty;
            _httpClient = httpClient;
            _serviceKeyGenerator = serviceKeyGenerator;
        }

        /// <summary>
        /// The service key is derived from the given URI, so the header is tied to one URI. Each
        /// call also produces a new transaction GUID, and the locale is always "en-US".
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, string>> GetDefaultHeaders(string uri)
        {
            string serviceKey = _serviceKeyGenerator.GetPublicServiceKey(uri);

            // Yields Authorization "CWSAuth service=<key>", X-CC-Locale and X-Cws-TransactionId,
            // in that order.
            return new List<KeyValuePair<String, String>>
                   {
                       new KeyValuePair<String, string>("Authorization", String.Format("CWSAuth service={0}", serviceKey)),
                       new KeyValuePair<String, string>("X-CC-Locale", "en-US"),
                       new KeyValuePair<String, string>("X-Cws-TransactionId", Guid.NewGuid().ToString())
                   };
        }

        /// <summary>
        /// Disposes the wrapper even when other clients share it.
        /// </summary>
        public void Dispose()
        {
            _httpClient.Dispose();
        }
    }
}
