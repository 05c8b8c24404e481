using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client.Interfaces
{
    /// <summary>
    /// Creates the clients of the other servers' replication services.
    /// </summary>
    public interface IReplicationEndpointFactory
    {
        /// <summary>
        /// One channel for each partner; the caller closes them.
        /// </summary>
        IList<IRegistrationReplication> CreateEndpoints();
    }
}

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client
{
    /// <summary>
    /// Creates channels to the partners named in the peer resolver settings.
    /// </summary>
    public class RegistrationReplicationEndpointFactory : IReplicationEndpointFactory
    {
        public IList<IRegistrationReplication> CreateEndpoints()
        {
            var settings = ServiceLocation.GetInstance<IPeerResolverSettings>();
            return settings.ReplicationSettings.Partners
                .Select(p => new ChannelFactory<IRegistrationReplication>(p.GetBinding(), new EndpointAddress(p.Uri)).CreateChannel())
                .ToList();
        }
    }
}
