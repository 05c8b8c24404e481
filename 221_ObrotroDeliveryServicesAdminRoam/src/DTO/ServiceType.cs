/*
 * Three service kinds: store, VPN or merchandising server; Store is the default.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
	public enum ServiceType
	{
		Store,

		VPN,

		MerchandisingServer
	}
}
