/*
 * The nine members are numbered 0 to 8 in declaration order, starting with Domain.
 */
namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
	public enum ImportLogonType
	{
		Domain,
		RSA,
		DomainAndRSA,
		SMS,
		SmartCard,
		SmartCardDomain,
		SmartCardRSA,
		SmartCardDomainAndRSA,
		SmartCardSMS
	}
}
