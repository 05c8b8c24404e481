/*
 * Bandwidth profiles, listed from High down to Low.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public enum BandwidthProfile
	{
		High,
		MediumHigh,
		Medium,
		Low
	}
}
