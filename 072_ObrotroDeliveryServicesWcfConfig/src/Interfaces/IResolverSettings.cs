/*
 * Read-only contract for a peer resolver mode and the custom resolver's client endpoint.
 */
using System.ServiceModel.PeerResolvers;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    public interface IResolverSettings
    {
        PeerResolverMode Mode { get; }

        IClientEndpoint ClientEndpoint { get; }
    }
}
