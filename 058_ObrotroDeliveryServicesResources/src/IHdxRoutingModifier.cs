using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// Interface to be implemented to be implemented to Addresses/Gateway data
	/// </summary>
	public interface IHdxRoutingModifier : IResultModifier
	{
		/// <summary>
		/// Each member gets the current value and returns the value to use.
		/// </summary>
		bool ModifyAlternateAddress(bool alternateAddress, CustomizationContextData context);

		Address ModifyHdxAddress(Address hdxAddress, CustomizationContextData context);

		Address ModifyCgpAddress(Address cgpAddress, CustomizationContextData context);

		GatewayData ModifyGateway(GatewayData gateway, CustomizationContextData context);
	}
}
