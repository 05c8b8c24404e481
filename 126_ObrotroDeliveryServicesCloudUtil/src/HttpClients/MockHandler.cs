/*
 * Test message handler that answers requests from canned responses instead of the network,
 * matching on exact request URI and, for conditional entries, a predicate run on the request. One
 * match returns its response or throws its configured exception as HttpRequestException, several
 * matches throw, and no match returns 404.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Test;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients
{
    public class MockHandler : DelegatingHandler
    {
        /// <summary>
        /// A list, not a dictionary, so one URI may hold several entries; this is a problem only
        /// when more than one of them matches the same request.
        /// </summary>
        private readonly List<KeyValuePair<Uri, Models.Test.MockHttpResponse>> mockResponses = new List<KeyValuePair<Uri, Models.Test.MockHttpResponse>>();

        public void AddMockResponse(Models.Test.MockHttpResponse responseMessage)
        {
            mockResponses.Add(new KeyValuePair<Uri, Models.Test.MockHttpResponse>(responseMessage.RequestUri, responseMessage));
        }

        /// <summary>
        /// Stored in the same list; its RequestPredicate is checked at send time, not when it is
        /// added.
        /// </summary>
        public void AddMockResponse(ConditionalMockHttpResponse responseMessage)
        {
            mockResponses.Add(new KeyValuePair<Uri, Models.Test.MockHttpResponse>(responseMessage.RequestUri, responseMessage));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // GetMatching Responses return the value part of the keyvalue list Where the RequestUri matches in both the request and the response
            // and the conditional response is either null or the condition is true.
            var matchingResponses = mockResponses.Select((response) => new { response, conditionalResponse = response.Value as ConditionalMockHttpResponse }).Where(x => x.response.Key == request.RequestUri && (x.conditionalResponse == null || x.conditionalResponse.RequestPredicate.Invoke(request))).Select(x => x.response.Value).ToList();

            // Exactly one match is required; for example, an unconditional entry plus a
            // conditional one whose predicate is false for this request yields one match, while
            // two unconditional entries for the same URI throw below.
            if (matchingResponses.Count == 1)
            {
                var response = matchingResponses.First();
                // Wrapping the configured exception in HttpRequestException makes it look like a
                // transport failure, which HttpClientWrapper passes through unwrapped.
                if (response.ResponseException != null)
                {
                    throw new HttpRequestException("An error occurred while sending the request.", response.ResponseException);
                }

                // The same HttpResponseMessage instance is returned every time this entry matches.
                return response.ResponseMessage;
            }

            if (matchingResponses.Count > 1)
            {
                throw new Exception("Duplicate responses found in the fake message hander");
            }

            // Returns not found to make failures in the test more obvious.
            return new HttpResponseMessage(HttpStatusCode.NotFound)
            {
                RequestMessage = request
            };
        }
    }
}
