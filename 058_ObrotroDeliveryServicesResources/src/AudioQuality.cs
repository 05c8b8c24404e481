/*
 * Audio quality levels, listed from High down to Off.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public enum AudioQuality
	{
		High,
		Medium,
		Low,
		Off
	}
}
