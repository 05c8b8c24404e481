using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

using Obrotro.DeliveryServices.CredentialWallet.Configuration;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers
{
    /// <summary>
    /// Tells how a principal signed in from the claims it carries; each test reads the principal's
    /// claims, so a null principal is not allowed.
    /// </summary>
    public static class ClaimsPrincipalExtensions
    {
        /// <summary>
        /// Must match the identity's AuthenticationType exactly; the comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public const string AGBasicAuthenticationMethod = "Obrotro AG Basic";

        /// <summary>
        ///  Indicates a FAS authentication by checking for a <see cref="FasServerClaim"/>
        /// </summary>
        /// <param name="claimsPrincipal"></param>
        /// <returns><c>true</c> if the claims principal was authenticated by a FAS server</returns>
        public static bool IsFas(this IClaimsPrincipal claimsPrincipal)
        {
            return claimsPrincipal.FirstFasServerClaim() != null;
        }

        /// <summary>
        /// Indicates a smart card authentication by checking for a <see cref="HasClientCertificateClaim"/> or
        /// AuthenticationType = "Obrotro AG Basic" with no <see cref="HasPasswordClaim"/> present.
        /// </summary>
        /// <param name="claimsPrincipal"></param>
        /// <returns><c>true</c> if the claims principal was authenticated by a smart card</returns>
        public static bool IsSmartCard(this IClaimsPrincipal claimsPrincipal)
        {
            // HasClientCertificateClaim implies the user authenticated using a smart card
            Claim hasCertificateClaim = claimsPrincipal.FirstHasClientCertificateClaim();
            // A certificate claim alone is not enough; it must also report that a certificate is
            // present.
            if (hasCertificateClaim != null && hasCertificateClaim.HasClientCertificate())
            {
                return true;
            }

            // AuthenticationType == "Obrotro AG Basic" implies the user authenticated by the AG Basic protocol;
            // no HasPasswordClaim present implies no password was supplied, hence it must be a smart card
            var hasPasswordClaim = claimsPrincipal.FirstHasPasswordClaim();
            // A password claim that holds no password counts as absent, so such a gateway sign-in
            // still counts as smart card.
            bool hasPasswordClaimWithPassword = hasPasswordClaim != null && hasPasswordClaim.HasPassword();
            return ((IIdentity)claimsPrincipal).AuthenticationType == AGBasicAuthenticationMethod && !hasPasswordClaimWithPassword;
        }

        /// <summary>
        /// Indicates a pass through authentication as a result of the claims principal having at least one SecurityIdentifierClaim and no HasPasswordClaim 
        /// and not an anonymous user Claims principal
        /// </summary>
        /// <param name="claimsPrincipal"></param>
        /// <returns><c>true</c> if the claims principal was authenticated using pass through</returns>
        public static bool IsPassthrough(this IClaimsPrincipal claimsPrincipal)
        {
            // Unlike IsSmartCard, any HasPasswordClaim rules out pass-through, whether or not it
            // holds a password.
            IEnumerable<Claim> claims = claimsPrincipal.Claims;

            // IsAnonymousClaimsPrincipal is required to discount an AnonymousClaim that has SecurityIdentifierClaim 
            // but no HasPasswordClaim, which is not an actual Passthrough access.
            return claims.Any(SecurityIdentifierClaim.IsSecurityIdentifierClaim)
                && !claims.Any(HasPasswordClaim.IsHasPasswordClaim)
                && !claimsPrincipal.IsAnonymousClaimsPrincipal();
        }

        /// <summary>
        /// Checks if a Claims Principal is Anonymous.
        /// </summary>
        /// <param name="claimsPrincipal">Claims Principal to be checked for anonymity.</param>
        /// <returns>True is the Claims Principal is anonymous; otherwise, False.</returns>
        private static bool IsAnonymousClaimsPrincipal(this IClaimsPrincipal claimsPrincipal)
        {
            // All three identity values must match, so an anonymous identity that reports itself
            // authenticated is not counted as anonymous.
            return claimsPrincipal != null &&
                !((IIdentity)claimsPrincipal).IsAuthenticated &&
                ((IIdentity)claimsPrincipal).Name == "anonymous" &&
                ((IIdentity)claimsPrincipal).AuthenticationType == "Anonymous";
        }
    }
}
