/*
 * None is value 0, so an unset AuthenticationMode means None.
 */
namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
	public enum AuthenticationMode
	{
		None,
		Windows,
		Certificate
	}
}
