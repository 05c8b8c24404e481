/*
 * Eight logon types; Domain, listed first, is the zero default.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
	public enum LogonType
	{
		Domain,

		RSA,

		DomainAndRSA,

		SMS,

		None,

		GatewayKnows,

		SmartCard,

        UsedForHDXOnly
	}
}
