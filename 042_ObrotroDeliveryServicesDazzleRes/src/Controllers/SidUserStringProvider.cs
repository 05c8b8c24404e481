/*
 * Turns an authenticated principal into the UserData that subscription lookups are keyed by,
 * taking the user from the principal's security-identifier claim and the name from the principal
 * itself.
 */
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
  /// <summary>
  /// Utility for mapping an incoming user string to user claims.
  /// </summary>
  public class SidUserStringProvider : IUserStringProvider
  {
    private static readonly Tracer Tracer = TraceHelper.Tracer;

    public UserData GetUserData(IClaimsPrincipal claimsPrincipal)
    {
      var claims = claimsPrincipal.Claims;
      // If several SID claims are present, only the first one is used.
      var sidClaim = claims.FirstOrDefault(SecurityIdentifierClaim.IsSecurityIdentifierClaim);

      if (sidClaim == null)
      {
        Tracer.WriteError("Failed to find required SecurityIdentifierClaim in request claims.");
        DazzleResourcesLogger.LogNoUserSidClaimFound();
      }

      // With no SID claim the failure is traced and logged, and null is returned instead of an
      // exception, so callers must handle null; the third UserData argument is always null here.
      return sidClaim == null ? null : new UserData(SecurityIdentifierClaim.User(sidClaim), claimsPrincipal.Name, null);
    }
  }
}
