/*
 * Contract for clients that return the endpoint list for a service URL.
 */
using Obrotro.DeliveryServices.Mvc.Contract;

namespace Obrotro.DeliveryServicesClients.Endpoints
{
    public interface IEndpointsClient
    {
        EndpointsDto List(string serviceUrl);
    }
}
