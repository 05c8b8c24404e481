/*
 * Aggregator event that publishes a named plugin's property changes to subscribers.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class PluginPropertyChangedEvent : CompositePresentationEvent<PluginPropertyChangedEventArgs>
    {
    }
}
