/*
 * Pairs logon data and its type with an account, and checks that the whole set is usable.
 */
namespace Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces
{
	public class VdaLogonData
	{
		public string DataType { get; set; }
		public string Data { get; set; }
		public AccountInfo AccountInfo { get; set; }

		public static bool IsValid(VdaLogonData vdaLogonData)
		{
			// An empty Data passes and only null is rejected, unlike DataType, which needs visible
			// text.
			if (vdaLogonData == null || vdaLogonData.Data == null || string.IsNullOrWhiteSpace(vdaLogonData.DataType) ||
				!AccountInfo.IsValid(vdaLogonData.AccountInfo))
			{
				return false;
			}

			return true;
		}
	}
}
