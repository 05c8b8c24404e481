using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration
{
    /// <summary>
    /// The <c>obrotro.deliveryservices/peerResolver</c> section:
    /// <c>&lt;replication replicate="true"&gt;&lt;listener uri=".."/&gt;&lt;partners&gt;&lt;add uri=".."/&gt;&lt;/partners&gt;&lt;/replication&gt;</c>.
    /// </summary>
    public class PeerResolverSection : ConfigurationSection, IPeerResolverSettings
    {
        public const string SectionName = "obrotro.deliveryservices/peerResolver";

        [ConfigurationProperty("replication", IsRequired = false)]
        public ReplicationElement Replication
        {
            get { return (ReplicationElement)this["replication"]; }
        }

        public IReplicationSettings ReplicationSettings
        {
            get { return Replication; }
        }
    }

    public class ReplicationElement : ConfigurationElement, IReplicationSettings
    {
        [ConfigurationProperty("replicate", IsRequired = false, DefaultValue = false)]
        public bool Replicate
        {
            get { return (bool)this["replicate"]; }
        }

        [ConfigurationProperty("listener", IsRequired = false)]
        public EndpointElement ListenerElement
        {
            get { return (EndpointElement)this["listener"]; }
        }

        [ConfigurationProperty("partners", IsRequired = false)]
        public PartnerCollection PartnerElements
        {
            get { return (PartnerCollection)this["partners"]; }
        }

        public IEndpoint Listener
        {
            get { return ListenerElement.Endpoint; }
        }

        public IEnumerable<IClientEndpoint> Partners
        {
            get { return PartnerElements.Cast<ClientEndpointElement>().Select(p => p.ClientEndpoint); }
        }
    }

    public class PartnerCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ClientEndpointElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ClientEndpointElement)element).Uri;
        }
    }
}
