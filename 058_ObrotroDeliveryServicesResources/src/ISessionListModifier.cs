namespace Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract
{
	/// <summary>
	/// The modifier interface to be implemented for customizing session/force logoff queries.
	/// </summary>
	public interface ISessionListModifier : IResultModifier
	{
		/// <summary>
		/// Takes the query result text and returns the text to use instead.
		/// </summary>
		string Modify(string valueToModify, CustomizationContextData context);
	}
}
