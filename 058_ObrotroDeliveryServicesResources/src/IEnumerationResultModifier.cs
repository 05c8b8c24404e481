namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// Interface to be implemented to be implemented to modify Enumeration results
	/// </summary>
	/// <remarks>
	/// This interface allows for customization changes to Enumerated application and resource info returned.
	/// </remarks>
	public interface IEnumerationResultModifier : IResultModifier
	{
		/// <summary>
		/// Both methods take a string and return the string to use in its place.
		/// </summary>
		string Modify(string valueToModify, CustomizationContextData context);
		string ModifySingleApp(string valueToModify, CustomizationContextData context);
	}
}
