// The first-time configuration welcome screen's choices: its commands publish these, the first-time
// configuration node runs the new deployment wizard or the join dialog for them.
using System;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.Events
{
    /// <summary>The user chose to create a new deployment (server group).</summary>
    public class NewClusterDeploymentEvent : CompositePresentationEvent<EventArgs>
    {
    }

    /// <summary>The user chose to join an existing server group.</summary>
    public class JoinClusterDeploymentEvent : CompositePresentationEvent<EventArgs>
    {
    }
}
