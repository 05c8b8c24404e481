/*
 * Aggregator event with plain EventArgs, signalling only that a propagation check is needed.
 */
using System;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequiresPropagationCheckEvent : CompositePresentationEvent<EventArgs>
    {
    }
}
