/*
 * Aggregator event reporting that the named service's refresh failed.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceRefreshFailedEvent : CompositePresentationEvent<ServiceRefreshEventArgs>
    {
    }
}
