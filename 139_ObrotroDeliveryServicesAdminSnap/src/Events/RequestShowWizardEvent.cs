/*
 * Aggregator event requesting the wizard for the service named in its args.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequestShowWizardEvent : CompositePresentationEvent<ServiceEventArgs>
    {
    }
}
