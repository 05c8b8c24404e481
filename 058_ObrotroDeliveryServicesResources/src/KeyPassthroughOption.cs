namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// Values follow declaration order, so reordering the members changes their numeric values.
	/// </summary>
	public enum KeyPassthroughOption
	{
		Local,
		Remote,
		FullScreenOnly
	}
}
