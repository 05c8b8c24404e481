/*
 * Describes the client device: its name, identifier, detected and supplied addresses, and display
 * width and height.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	public class DeviceInfo
	{
		public string ClientName { get; set; }
		public string DeviceId { get; set; }
		public string DetectedAddress { get; set; }
		public string SuppliedAddress { get; set; }
		public long DisplayWidth { get; set; }
		public long DisplayHeight { get; set; }
	}
}
