/*
 * Two radio choices: optimal HDX routing, or specific gateways per deployment.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
	public enum ConfigureOptionsRadio
	{
		Enable_optimal_HDX_routing,

		Use_specific_gateways_for_each_deployment
	}
}
