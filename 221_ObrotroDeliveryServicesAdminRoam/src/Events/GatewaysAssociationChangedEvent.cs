/*
 * Pairs an authentication site summary with a list of extended gateways as the payload of a
 * composite presentation event, so subscribers receive both together when it is published.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
	public class GatewaysAssociationChangedEventArgs
	{
		public AuthenticationSiteSummary AuthSummary { get; set; }
		public List<ExtendedGatewayDTO> Gateways { get; set; }
	}

	public class GatewaysAssociationChangedEvent : CompositePresentationEvent<GatewaysAssociationChangedEventArgs>
	{

	}
}
