/*
 * Declares how logon data is produced from a claims principal and the current HTTP context.
 */
using System.Web;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces
{
	public interface IVdaLogonDataProvider
	{
		VdaLogonData GetVdaLogonData(IClaimsPrincipal claimsPrincipal, HttpContextBase httpContext);
	}
}
