/*
 * Declares two enums; each one's default value 0 is its first member.
 */
namespace Obrotro.StoreFront.Model.Authentication
{
	public enum PasswordChange
	{
		Always,
		ExpiredOnly,
		Never
	}

	public enum PasswordExpiryWarning
	{
		Never,
		Windows,
		Custom
	}
}
