/*
 * Colour depth options, listed from Color_16 up to TrueColor.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public enum ColorDepth
	{
		Color_16,
		Color_256,
		HighColor,
		TrueColor
	}
}
