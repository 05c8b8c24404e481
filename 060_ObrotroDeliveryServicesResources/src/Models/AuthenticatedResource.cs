/*
 * Pairs a fetched resource with any ObneZo challenge that came with it. They default to default(T)
 * and null, and either can be set later.
 */
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Models
{
    public class AuthenticatedResource<T>
    {
        public AuthenticatedResource(T resource = default(T), ObneZoChallenge challenge = null)
        {
            Resource = resource;
            AuthChallenge = challenge;
        }
        public T Resource { get; set; }
        public ObneZoChallenge AuthChallenge { get; set; }
    }
}
