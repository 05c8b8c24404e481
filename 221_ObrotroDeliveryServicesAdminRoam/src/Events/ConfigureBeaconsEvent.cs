/*
 * A composite presentation event whose subscribers receive ServiceEventArgs; it adds no members of
 * its own.
 */
using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
	public class ConfigureBeaconsEvent : CompositePresentationEvent<ServiceEventArgs>
	{
	}
}
