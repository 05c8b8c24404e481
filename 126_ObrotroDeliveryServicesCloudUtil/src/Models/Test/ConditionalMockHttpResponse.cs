using System;
using System.Net;
using System.Net.Http;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Test
{
    /// <summary>
    /// Models an http response which only applies to our mock http client when the request satisfies a given condition.
    /// </summary>
    public class ConditionalMockHttpResponse : MockHttpResponse
    {
        /// <summary>
        /// The predicate is stored as given, and a null predicate is not rejected.
        /// </summary>
        public ConditionalMockHttpResponse(Uri requestUri, HttpResponseMessage responseMessage, Func<HttpRequestMessage, bool> requestPredicate)
            : base(requestUri, responseMessage)
        {
            RequestPredicate = requestPredicate;
        }

        public ConditionalMockHttpResponse(Uri requestUri, WebException exception, Func<HttpRequestMessage, bool> requestPredicate) : base(requestUri, exception)
        {
            RequestPredicate = requestPredicate;
        }

        /// <summary>
        /// Gets the request predicate describing an http request to which this response applies.
        /// </summary>
        /// <value>The request predicate.</value>
        public Func<HttpRequestMessage, bool> RequestPredicate { get; private set; }
    }
}
