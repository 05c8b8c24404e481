namespace Obrotro.Console.Common.StateManagement
{
	/// <summary>
	/// Denotes which value of an editable property is meant
	/// </summary>
	public enum PropertyValueType
	{
		/// <summary>
		/// The committed value
		/// </summary>
		Base = 0,

		/// <summary>
		/// The value being edited
		/// </summary>
		Editable = 1
	}
}
