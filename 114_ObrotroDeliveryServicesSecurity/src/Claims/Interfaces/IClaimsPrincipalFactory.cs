/*
 * Creates claims principals from an identity plus claims, optionally with an impersonation level,
 * or from an XML string. BindToPrincipal attaches claims to an existing principal.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Principal;

    public interface IClaimsPrincipalFactory
    {
        IClaimsPrincipal CreatePrincipal(IIdentity identity, IEnumerable<Claim> claims);

        IClaimsPrincipal CreatePrincipal(IIdentity identity, ImpersonationLevel impersonationLevel, IEnumerable<Claim> claims);

        IClaimsPrincipal CreatePrincipal(string xml);

        IClaimsPrincipal BindToPrincipal(IClaimsPrincipal principal, IEnumerable<Claim> claims);
    }
}
