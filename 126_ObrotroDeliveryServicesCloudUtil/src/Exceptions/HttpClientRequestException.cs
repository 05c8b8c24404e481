/*
 * Exception for a failed HTTP call. Its message is built from the URI alone or from the URI,
 * request and response. The request and response constructors keep both messages and a copy of the
 * response headers for callers to inspect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Exceptions
{
    public class HttpClientRequestException : Exception
    {
        /// <summary>
        /// Sets only the message. Request, Response, HttpResponseMessage and Headers stay null.
        /// </summary>
        public HttpClientRequestException(string uri)
            : base(FormatMessage(uri))
        {
        }

        public HttpClientRequestException(string uri, Exception innerException)
            : base(FormatMessage(uri), innerException)
        {
        }

        /// <summary>
        /// The response must be non-null, because its headers are read here and when the message is
        /// formatted. The request must be non-null too, because its Method is formatted.
        /// </summary>
        public HttpClientRequestException(string uri, HttpRequestMessage request, HttpResponseMessage response)
            : base(FormatMessage(uri, request, response))
        {
            Request = request;
            Response = response;
            // A snapshot of the response headers, keyed by header name, taken at construction
            // time.
            Headers = response.Headers.ToDictionary(x => x.Key, x => x.Value);
            // Holds the same response object as Response.
            HttpResponseMessage = response;
        }

        public HttpClientRequestException(string uri, HttpRequestMessage request, HttpResponseMessage response, Exception innerException)
            : base(FormatMessage(uri, request, response), innerException)
        {
            Request = request;
            Response = response;
            Headers = response.Headers.ToDictionary(x => x.Key, x => x.Value);
            HttpResponseMessage = response;
        }

        /// <summary>
        /// Restores only base exception data, so all four properties stay null after
        /// deserialization.
        /// </summary>
        public HttpClientRequestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public HttpResponseMessage HttpResponseMessage { get; private set; }

        public HttpRequestMessage Request { get; private set; }

        public HttpResponseMessage Response { get; private set; }

        public Dictionary<string, IEnumerable<string>> Headers { get; private set; }

        private static string FormatMessage(string uri)
        {
            return string.Format("The call to {0} failed.", uri);
        }

        /// <summary>
        /// For example, a POST that got a 404 reads "The POST call to &lt;uri&gt; failed with error
        /// code NotFound - Reason Phrase: Not Found", because the status enum formats by name.
        /// </summary>
        private static string FormatMessage(string uri, HttpRequestMessage request, HttpResponseMessage response)
        {
            return string.Format(
                "The {0} call to {1} failed with error code {2} - Reason Phrase: {3}",
                request.Method,
                uri,
                response.StatusCode,
                response.ReasonPhrase);
        }
    }
}
