/*
 * Describes a user account by name, domain and domain type, with a validity check.
 */
namespace Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces
{
	public class AccountInfo
	{
		public string Username { get; set; }
		public string Domain { get; set; }
		public string DomainType { get; set; }

		public static bool IsValid(AccountInfo accountInfo)
		{
			// Domain and DomainType may be empty or null.
			if (accountInfo == null || string.IsNullOrWhiteSpace(accountInfo.Username))
			{
				return false;
			}

			return true;
		}
	}
}
