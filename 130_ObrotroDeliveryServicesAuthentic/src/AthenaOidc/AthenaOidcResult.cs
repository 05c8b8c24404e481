// Written for the build from its callers (AthenaOidcManager, CloudAthenaForm, CloudOidcTestController, CloudFormsLogger):
// the outcome of processing an Athena web view answer.
using System.Security.Claims;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc
{
    public class AthenaOidcResult
    {
        /// <summary>
        /// Whether the user was authenticated, and as whom.
        /// </summary>
        public AuthenticationResult AuthenticationResult { get; set; }

        /// <summary>
        /// The claims of the validated identity token.
        /// </summary>
        public ClaimsPrincipal Principal { get; set; }

        /// <summary>
        /// The tokens the authorization code was redeemed for.
        /// </summary>
        public AthenaToken Token { get; set; }

        /// <summary>
        /// The user's name, for logging.
        /// </summary>
        public string Name { get; set; }
    }
}
