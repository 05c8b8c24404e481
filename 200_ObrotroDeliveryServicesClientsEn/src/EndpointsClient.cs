/*
 * Fetches a service's endpoint list as a typed object. A request handler returns the raw response,
 * and its contents are deserialized from XML into an EndpointsDto.
 */
using Obrotro.DeliveryServices.Mvc.Contract;
using Obrotro.DeliveryServicesClients.Endpoints.RequestBuilder;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Endpoints
{
    public class EndpointsClient : IEndpointsClient
    {
        private IEndpointsRequestHandler RequestHandler { get; set; }

        public EndpointsClient()
        {
            RequestHandler = new EndpointsHttpRequestHandler();
        }

        /// <summary>
        /// Lets a caller supply any IEndpointsRequestHandler, which List then uses in place of the
        /// default HTTP handler.
        /// </summary>
        public EndpointsClient(IEndpointsRequestHandler customHandler)
        {
            RequestHandler = customHandler;
        }

        public EndpointsDto List(string serviceUrl)
        {
            var response = RequestHandler.List(serviceUrl);
            var result = Serialization.DeserializeXml<EndpointsDto>(response.Contents, true);
            return result;
        }
    }
}
