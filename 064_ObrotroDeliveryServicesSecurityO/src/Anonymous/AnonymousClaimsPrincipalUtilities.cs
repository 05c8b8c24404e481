using System;
using System.Security.Principal;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;

namespace Obrotro.DeliveryServices.Security.ObneZo.Anonymous
{
    /// <summary>
    /// Represents the AnonymousClaimsPrincipal and helper functions
    /// </summary>
    public static class AnonymousClaimsPrincipalUtilities
    {
        /// <summary>
        /// Fixed issuer string, used both as the original issuer and the issuer of the anonymous
        /// SID claim.
        /// </summary>
        private static readonly string issuer = "E02835AA-73D5-4800-8B30-AF1BAA555261";
        /// <summary>
        /// Machine-independent well-known SID, so the value is the same on every host; passing null
        /// as the domain is allowed for this type.
        /// </summary>
        private static readonly string anonymousSid = new SecurityIdentifier(WellKnownSidType.AnonymousSid, null).Value;
        private static readonly string everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Value;
        private static readonly string anonymousName = "anonymous";
        private static readonly string anonymousAuthType = "Anonymous";

        /// <summary>
        /// Creates the anonymous claims principal.
        /// </summary>
        public static IClaimsPrincipal CreateAnonymousClaimsPrincipal()
        {
            // The claim names the anonymous SID as the subject and the Everyone SID as its only
            // group, so checks that grant access to Everyone also pass for this principal.
            var securityIdentifierClaim = SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, issuer, issuer, anonymousSid, new[] {everyoneSid});

            // Passes false so the identity never reports itself authenticated; IsAnonymous relies
            // on this.
            var identity = new IdentityBase(anonymousName, anonymousAuthType, false);
            return new ClaimsPrincipalBase(identity, ImpersonationLevel.Query, new[] {securityIdentifierClaim});
        }

        /// <summary>
        /// Determines whether the specified claims principal is anonymous.
        /// </summary>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <returns>
        /// <c>true</c> if the specified claims principal is anonymous; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsAnonymous(this IClaimsPrincipal claimsPrincipal)
        {
            // All three tests must hold: a null principal, any authenticated one, or a name or
            // auth type differing even in case counts as not anonymous.
            return claimsPrincipal != null &&
                   !claimsPrincipal.IsAuthenticated &&
                   anonymousName.Equals(claimsPrincipal.Name,StringComparison.Ordinal) &&
                   anonymousAuthType.Equals(claimsPrincipal.AuthenticationType, StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets the sid of the anonymous user.
        /// </summary>
        public static string GetAnonymousUserSid()
        {
            return anonymousSid;
        }
    }
}
