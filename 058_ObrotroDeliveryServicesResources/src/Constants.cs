/*
 * Holds a fixed GUID string named for the default modifiers implementation.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public static class Constants
	{
		public const string DefaultModifiersImplementationGuid = "EC24E3AF-6B75-4848-A09C-5473DA3862EB";
	}
}
