namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// The modifier interface to be implemented for result modification related to application launches.
	/// </summary>
	public interface ILaunchResultModifier : IResultModifier
	{
		/// <summary>
		/// Returns the text that replaces the launch result it is given.
		/// </summary>
		string Modify(string valueToModify, CustomizationContextData context);
	}
}
