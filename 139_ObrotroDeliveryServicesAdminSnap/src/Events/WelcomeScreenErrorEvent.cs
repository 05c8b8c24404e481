/*
 * Aggregator event whose payload is a RefreshErrorViewModel for the welcome screen.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    public class WelcomeScreenErrorEvent : CompositePresentationEvent<RefreshErrorViewModel>
    {
    }
}
