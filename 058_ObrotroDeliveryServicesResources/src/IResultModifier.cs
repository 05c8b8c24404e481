namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// The base modifier interface to be implemented for customization.
	/// </summary>
	public interface IResultModifier
	{
		/// <summary>
		/// Both are get-only here, so callers through this interface can read them but not set
		/// them.
		/// </summary>
		bool RunExtendedValidation { get; }
		bool ReturnOriginalValueOnFailure { get; }
	}
}
