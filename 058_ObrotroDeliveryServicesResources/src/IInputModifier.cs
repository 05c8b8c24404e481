namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// Interface to be implemented to be implemented to modify input parameters passed to the SDK.
	/// </summary>
	public interface IInputModifier : IResultModifier
	{
		/// <summary>
		/// C# requires all three out parameters to be assigned before the method returns.
		/// </summary>
		void Modify(out FarmSetsContext farmSetsContext, out DeviceInfo deviceInfo, out AccessConditions accessConditions, CustomizationContextData context);
	}
}
