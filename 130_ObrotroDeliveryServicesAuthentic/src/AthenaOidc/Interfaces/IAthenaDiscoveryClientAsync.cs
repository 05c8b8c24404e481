/*
 * Contract for asynchronously fetching an OpenID Connect discovery document from a given endpoint.
 */
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces
{
    public interface IAthenaDiscoveryClientAsync
    {
        Task<AthenaOidcDiscovery> GetDiscoveryDocument(string discoveryEndpoint);
    }
}
