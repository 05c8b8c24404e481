/*
 * Dns is value 0 and so the default, not NoChange.
 */
namespace Obrotro.StoreFront.Model.Store
{
	public enum AddressResolutionType
	{
		Dns,
		DnsPort,
		IPV4,
		IPV4Port,
		Dot,
		DotPort,
		Uri,
		NoChange
	}
}
