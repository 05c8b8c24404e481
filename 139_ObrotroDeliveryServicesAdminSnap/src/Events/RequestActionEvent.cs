/*
 * Aggregator event asking for the action named in its args to be performed.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequestActionEvent : CompositePresentationEvent<RequestActionEventArgs>
    {
    }
}
