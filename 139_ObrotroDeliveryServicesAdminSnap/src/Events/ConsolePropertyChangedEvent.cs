/*
 * Prism event-aggregator event that publishes console property changes to subscribers.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class ConsolePropertyChangedEvent : CompositePresentationEvent<ConsolePropertyChangedEventArgs>
    {
    }
}
