/*
 * Aggregator event reporting that the named service's refresh has started.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceRefreshStartedEvent : CompositePresentationEvent<ServiceRefreshEventArgs>
    {
    }
}
