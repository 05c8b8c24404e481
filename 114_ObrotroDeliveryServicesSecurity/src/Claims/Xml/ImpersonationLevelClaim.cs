using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
    /// <summary>
    /// This class is used to create a "impersonation level" claim. 
    /// This claim is used to describe what to call "GetUserName", and what to query in the local security context - when using the subject's (i.e. "impersonated") identity.
    /// </summary>
    public static class ImpersonationLevelClaim
    {
        /// <summary>
        /// Claim type name for Impersonation level claims.
        /// </summary>
        public const string ImpersonationLevelClaimType = "uri:obrotro.deliveryservices.claim.impersonationLevel";

        /// <summary>
        /// Creates an impersonation level claim.
        /// </summary>
        /// <param name="impersonationLevel">The impersonation level.</param>
        /// <returns>System claim.</returns>
        /// <remarks>This claim has a "string" value type and is issued by "internal".</remarks>
        public static Security.Claims.Claim CreateImpersonationLevelClaim(Obrotro.DeliveryServices.Security.Claims.Interfaces.ImpersonationLevel impersonationLevel)
        {
            // The five-argument constructor makes both issuer and original issuer "internal".
            // Properties stays null here.
            return new Security.Claims.Claim(subject: null, type: ImpersonationLevelClaimType, value: impersonationLevel.ToString(), valueType: "string", original: "internal", props: null);
        }

        /// <summary>
        /// Determines whether the specified claim is an "impersonation level" claim.
        /// </summary>
        /// <param name="claim">The claim.</param>
        /// <returns><c>true</c> if [is impersonation level claim] [the specified claim]; otherwise, <c>false</c>.</returns>
        public static bool IsImpersonationLevelClaim(this Claim claim)
        {
            // Matches ignoring case, unlike Claim.FindClaims, which compares case-sensitively. A
            // null claim throws NullReferenceException.
            return !string.IsNullOrEmpty(claim.ClaimType) && claim.ClaimType.Equals(ImpersonationLevelClaimType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the impersonation level.
        /// </summary>
        /// <param name="claims">The claims.</param>
        /// <returns>The Impersonation level, <see cref="ImpersonationLevel.None" /> if not found.</returns>
        static public Obrotro.DeliveryServices.Security.Claims.Interfaces.ImpersonationLevel GetImpersonationLevel(this IEnumerable<Claim> claims)
        {
            // Only the first matching claim counts; later ones are ignored. A null sequence throws
            // ArgumentNullException.
            Claim impersonationClaim = claims.FirstOrDefault(claim => claim.IsImpersonationLevelClaim());
            if (impersonationClaim == null)
            {
                return ImpersonationLevel.None;
            }
            // Enum.Parse is case-sensitive and throws ArgumentException on unknown names. The
            // ToString value written by CreateImpersonationLevelClaim parses back to the same
            // level.
            return (ImpersonationLevel)Enum.Parse(typeof(ImpersonationLevel), impersonationClaim.ClaimValue);
        }
    }
}
