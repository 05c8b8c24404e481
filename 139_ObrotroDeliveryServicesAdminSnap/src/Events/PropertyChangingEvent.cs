/*
 * Aggregator event carrying a cancelable PropertyChangingEventArgs to subscribers.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class PropertyChangingEvent : CompositePresentationEvent<PropertyChangingEventArgs>
    {
    }
}
