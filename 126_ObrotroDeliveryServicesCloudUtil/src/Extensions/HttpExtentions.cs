using System.Collections.Generic;
using System.Net.Http;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Extensions
{
    /// <summary>
    /// Helpers for HTTP messages.
    /// </summary>
    internal static class HttpExtentions
    {
        /// <summary>
        /// Add headers to the request message.
        /// </summary>
        /// <param name="request">The request message.</param>
        /// <param name="headers">The headers to add.</param>
        public static void AddHeaders(this HttpRequestMessage request, IEnumerable<KeyValuePair<string, string>> headers)
        {
            // Null headers add nothing.
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> pair in headers)
                {
                    // Repeated names append values. Content headers such as Content-Type are
                    // rejected by request headers and throw here.
                    request.Headers.Add(pair.Key, pair.Value);
                }
            }
        }
    }
}
