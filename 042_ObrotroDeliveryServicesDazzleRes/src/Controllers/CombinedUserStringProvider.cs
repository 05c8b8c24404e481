using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Claims;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Allow the Claims Principal to determine, based on whether the AthenaSubjectClaim is present, what user string is appropriate.
    /// When we're using the License Activation token for authentication, which includes the AthenaSubjectClaim, we'll use that value.
    /// Otherwise, we'll fall back to the StoreFront behavior of using the SID, so that existing StoreFront favorites and tags will continue to work.
    /// </summary>
    public class CombinedUserStringProvider : IUserStringProvider
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public UserData GetUserData(IClaimsPrincipal claimsPrincipal)
        {
            IList<Claim> claims = claimsPrincipal.Claims;
            // When several claims match, only the first of each kind is used.
            var athenaClaim = claims.FirstOrDefault(AthenaSubjectClaim.IsAthenaSubjectClaim);
            var sidClaim = claims.FirstOrDefault(SecurityIdentifierClaim.IsSecurityIdentifierClaim);

            // A present Athena subject claim wins over the SID; the SID is then only an alternate
            // ID and may be missing.
            if (athenaClaim != null)
            {
                Tracer.WriteVerbose("Found Athena Claim.");
                if (sidClaim == null)
                {
                    Tracer.WriteWarning("Athena claim was present but user SID was not. No alternate ID for this user.");
                }

                // For this implementation, we're always want to return both the preferred string (the value from the Athena Claim), and only return an alternative string if we also find a SID claim to provide it.
                return new UserData(athenaClaim.Value, claimsPrincipal.Name, sidClaim != null ? SecurityIdentifierClaim.User(sidClaim) : null);
            }

            // Without an Athena claim the SID is required; its absence is logged and null is
            // returned, so callers must handle a null UserData.
            if (sidClaim == null)
            {
                Tracer.WriteError("Failed to find required SecurityIdentifierClaim in request claims.");
                DazzleResourcesLogger.LogNoUserSidClaimFound();
            }

            return (sidClaim != null) ? new UserData(SecurityIdentifierClaim.User(sidClaim), claimsPrincipal.Name, null) : null;
        }
    }
}
