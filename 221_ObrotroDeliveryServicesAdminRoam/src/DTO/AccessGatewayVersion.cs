/*
 * Three gateway versions, from one 10.0 build down to 5.x.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
	public enum AccessGatewayVersion
	{
		Version10_0_69_4,

        Version9x,

		Version5x
	}
}
