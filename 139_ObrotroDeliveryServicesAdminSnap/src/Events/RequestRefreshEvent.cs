/*
 * Aggregator event requesting a refresh of the service named in its args.
 */
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class RequestRefreshEvent : CompositePresentationEvent<ServiceEventArgs>
    {
    }
}
