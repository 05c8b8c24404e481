using System;
using System.Net;
using System.Net.Http;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Test
{
    /// <summary>
    /// Specifies a collection of fields for use in a canned http response.
    /// </summary>
    public class MockHttpResponse
    {
        /// <summary>
        /// Success form: ResponseException stays null.
        /// </summary>
        public MockHttpResponse(Uri requestUri, HttpResponseMessage responseMessage)
        {
            RequestUri = requestUri;
            ResponseMessage = responseMessage;
        }

        /// <summary>
        /// Failure form: ResponseMessage stays null, so exactly one of the two is set.
        /// </summary>
        public MockHttpResponse(Uri requestUri, WebException responseResponseException)
        {
            RequestUri = requestUri;
            ResponseException = responseResponseException;
        }

        /// <summary>
        /// Gets the request uri.
        /// </summary>
        /// <value>The request uri.</value>
        public Uri RequestUri { get; private set; }

        /// <summary>
        /// Gets the response message.
        /// </summary>
        /// <value>The response message.</value>
        public HttpResponseMessage ResponseMessage { get; private set; }

        /// <summary>
        /// Gets the response exception.
        /// </summary>
        /// <value>The response exception.</value>
        public WebException ResponseException { get; private set; }
    }
}
