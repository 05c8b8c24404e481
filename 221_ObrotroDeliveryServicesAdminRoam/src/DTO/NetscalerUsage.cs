/*
 * A NetScaler serves authentication, HDX routing, or both together.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
	public enum NetscalerUsage
	{
		Authentication_and_HDX_routing,

		Authentication_only,
		
		HDX_routing_only
	}
}
