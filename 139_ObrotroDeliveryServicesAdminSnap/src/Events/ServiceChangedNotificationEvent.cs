/*
 * Aggregator event announcing that the named service changed, along with its payload.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ServiceChangedNotificationEvent : CompositePresentationEvent<ServiceChangedEventArgs>
    {
    }
}
