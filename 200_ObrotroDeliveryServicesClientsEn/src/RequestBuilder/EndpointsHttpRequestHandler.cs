/*
 * Fetches the endpoint list over HTTP with a GET that asks for the endpoints XML media type. It
 * returns the wrapped response unparsed, so the caller deserializes it.
 */
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Endpoints.RequestBuilder
{
    public class EndpointsHttpRequestHandler : IEndpointsRequestHandler
    {
        public WebResponseWrapper List(string url)
        {
            var requestParameters = new HttpRequestParameters
            {
                Method = "GET",
                Accept = "application/vnd.obrotro.endpoints+xml"
            };

            // No token, and no request body is sent with the GET.
            var result = HttpHelpers.ReceiveResponse(url, null, requestParameters, null);

            return result;
        }
    }
}
