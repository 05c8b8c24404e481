using System.Configuration;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration.Factories
{
    /// <summary>
    /// Reads the peer resolver settings from the host's configuration.
    /// </summary>
    public class PeerResolverSettingsConfigurationParser
    {
        /// <summary>
        /// Without a <c>peerResolver</c> section the defaults apply: no replication.
        /// </summary>
        public IPeerResolverSettings CreatePeerResolverSettings()
        {
            return ConfigurationManager.GetSection(PeerResolverSection.SectionName) as PeerResolverSection
                   ?? new PeerResolverSection();
        }
    }
}
