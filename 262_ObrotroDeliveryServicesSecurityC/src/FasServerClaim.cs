using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Class used to represent a FAS server Claim
    /// </summary>
    [Localizable(false)]
    public class FasServerClaim : Claim
    {
        /// <summary>
        /// The Claim Type name
        /// </summary>
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.fasServer";

        /// <summary>
        /// The value type for these claims
        /// </summary>
        public const string ValueTypeName = "string";

        /// <summary>
        /// Constructs a FAS Server claim from the caller
        /// </summary>
        /// <param name="subject">The claims based onto which the claim is attached.</param>
        /// <param name="issuer">The unique identifier for the claim issuer.</param>
        /// <param name="original">The unique identifier for the original claim issuer.</param>
        /// <param name="fasServerAddress">The FasServerAddress</param>
        public FasServerClaim(
            IClaimsPrincipal subject,
            string issuer,
            string original,
            string fasServerAddress)
            : base(subject, ClaimTypeName, fasServerAddress, ValueTypeName, issuer, original, null)
        {
        }

        /// <summary>
        /// Test whether the claim is valid as a Fas Server claim.
        /// </summary>
        /// <param name="claim">The claim to test if it's a valid Fas server claim</param>
        /// <returns>Whether the claim is a valid Fas Server claim or not.</returns>
        public static bool IsFasClaim(Claim claim)
        {
            // The extension dereferences claim.ClaimType, so null is filtered out first.
            return null != claim && claim.IsFasClaim();
        }
    }

    /// <summary>
    /// Extensions to add FasServerClaim methods to a claim through generic
    /// semantics.
    /// </summary>
    public static class FasServerClaimExtensions
    {
        /// <summary>
        /// Test whether the claim is valid as a Fas Server claim.
        /// </summary>
        /// <param name="claim">The claim to extend.</param>
        /// <returns>Whether the claim is a valid Fas Server claim or not.</returns>
        public static bool IsFasClaim(this Claim claim)
        {
            // Exact, case-sensitive type comparison. Does not accept a null claim.
            return 0 == string.CompareOrdinal(claim.ClaimType, FasServerClaim.ClaimTypeName);
        }

        /// <summary>
        /// The address of the Fas server
        /// </summary>
        /// <param name="claim">The claim to extend</param>
        /// <returns>The address of the Fas server</returns>
        public static string Address(this Claim claim)
        {
            // A claim of another type has no address.
            if (!claim.IsFasClaim())
            {
                return null;
            }

            // The address is the raw claim value, returned without any format check.
            return claim.Value;
        }

        /// <summary>
        /// Retrieve the first Fas server claim from the list.
        /// </summary>
        /// <param name="claimsPrincipal">The principal to retrieve the claim from</param>
        /// <returns>The claim found or null if no claim exists</returns>
        public static Claim FirstFasServerClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // claimsPrincipal must not be null. Returns the first match in the principal's claim
            // order.
            return Claim.FindClaims(claimsPrincipal.Claims, FasServerClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
