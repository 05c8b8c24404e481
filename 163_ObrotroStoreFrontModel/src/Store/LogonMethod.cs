
namespace Obrotro.StoreFront.Model.Store
{
	/// <summary>
	/// Used by DS configuration
	/// </summary>
	public enum LogonMethod
	{
		Anonymous,
		Prompt,
		SSON,
		Smartcard_SSON,
		Smartcard_Prompt
	}
}
