/*
 * Aggregator event carrying a bool loading flag for the welcome screen.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class WelcomeScreenLoadingEvent : CompositePresentationEvent<bool>
    {
    }
}
