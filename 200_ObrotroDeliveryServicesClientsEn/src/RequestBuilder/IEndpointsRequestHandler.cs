/*
 * Contract for getting the raw endpoint-list response, so the transport can be swapped.
 */
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Endpoints.RequestBuilder
{
    public interface IEndpointsRequestHandler
    {
        WebResponseWrapper List(string url);
    }
}
