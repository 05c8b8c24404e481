/*
 * None is value 0, so an unset RequestFullIconData means None.
 */
namespace Obrotro.StoreFront.Model.Store
{
	public enum RequestFullIconData
	{
		None,
		Full,
		FullAndMulti
	}
}
