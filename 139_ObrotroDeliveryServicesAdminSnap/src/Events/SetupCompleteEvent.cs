/*
 * Aggregator event announcing that setup completed for a service.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class SetupCompleteEvent : CompositePresentationEvent<SetupCompleteEventArgs>
    {
    }
}
