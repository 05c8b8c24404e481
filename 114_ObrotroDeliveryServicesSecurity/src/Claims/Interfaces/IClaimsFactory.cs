/*
 * Produces claim sets in two cases. The first issues claims from an HTTP request, a request token
 * and an authentication result. The second reissues claims from an incoming claims principal. Both
 * cases accept caller-supplied additional claims.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Principal;
    using System.Web;
    using Security.Authentication;
    using Security.Messages;

    public interface IClaimsFactory
    {
        IEnumerable<Claim> BuildClaims(
            HttpContextBase httpContext,
            RequestToken requestToken,
            AuthenticationResult result,
            string issuer,
            string originalIssuer,
            IEnumerable<Claim> additionalClaims);

        /// <summary>
        /// Unlike BuildClaims, this takes no originalIssuer.
        /// </summary>
        IEnumerable<Claim> ReissueClaims(HttpContextBase httpContext, string issuer, IClaimsPrincipal incomingClaimsPrincipal, IEnumerable<Claim> additionalClaims);
    }
}
