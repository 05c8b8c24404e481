// The admin authentication model's event, published after an authentication service's deployed
// protocols changed: its site and the protocols the deployment reported.
using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model.Events
{
    public class DeployedProtocolsChangedEvent : CompositePresentationEvent<DeployedProtocolsChangedEventArgs>
    {
    }

    public class DeployedProtocolsChangedEventArgs
    {
        public IISSiteDetails AuthenticationSiteDetails { get; set; }
        public IList<AuthenticationProtocol> Protocols { get; set; }
    }
}
