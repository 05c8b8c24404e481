using Obrotro.DeliveryServices.Security.Claims;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Claims
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;

    /// <summary>
    /// An AthenaSubject Claim (uri:obrotro.deliveryservices.claim.obrotroIdentitySubject).
    /// </summary>
    public class AthenaSubjectClaim : Claim
    {
        /// <summary>
        /// The athena subject claim type 
        /// </summary>
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.obrotroIdentitySubject";

        /// <summary>
        /// The athena subject value type
        /// </summary>
        public const string ValueTypeName = "string";

        /// <summary>
        /// Instantiate the Athena Subject Claim
        /// </summary>
        /// <param name="subject">The Athena Subject for this claim.</param>
        /// <param name="issuer">The issuer of the claim.</param>
        /// <param name="original">The original issuer of the claim if different from the issuer.</param>
        protected AthenaSubjectClaim(string subject, string issuer, string original)
            : base(
                null, 
                ClaimTypeName, 
                subject, 
                ValueTypeName,
                issuer, 
                original, 
                new Dictionary<string, string>())
        {
        }

        /// <summary>
        /// Create an athena subject claim.
        /// </summary>
        /// <param name="subject">The Athena Subject for this claim.</param>
        /// <param name="issuer">The issuer of the claim.</param>
        /// <param name="original">The original issuer of the claim if different from the issuer.</param>
        /// <returns>The AthenaSubjectClaim.</returns>
        public static Claim Create(string subject, string issuer, string original = null)
        {
            // When no original issuer is given, the issuer is recorded as the original.
            return new AthenaSubjectClaim(subject, issuer, original ?? issuer);
        }

        /// <summary>
        /// Is the claim an Athena Subject Claim?
        /// </summary>
        /// <param name="claim">A claim to examine.</param>
        /// <returns>True if the claim is an Athena Subject Claim, else false.</returns>
        public static bool IsAthenaSubjectClaim(Claim claim)
        {
            // Null-safe wrapper; the extension method itself would throw on a null claim.
            return claim != null && claim.IsAthenaSubjectClaim();
        }
    }

    /// <summary>
    /// Obrotro Auth Claim (uri:obrotro.deliveryservices.claim.obrotroIdentitySubject) extension methods.
    /// </summary>
    public static class AthenaSubjectClaimExtensions
    {
        /// <summary>
        /// Is the claim an Athena Subject Claim?
        /// </summary>
        /// <param name="claim">The claim to examine.</param>
        /// <returns>True if the claim is an Athena Subject Claim, else false.</returns>
        public static bool IsAthenaSubjectClaim(this Claim claim)
        {
            // Ordinal, case-sensitive match on the claim type; a null claim throws.
            return AthenaSubjectClaim.ClaimTypeName.Equals(claim.ClaimType, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// If this is an Athena Subject Claim, the subject for this claim.
        /// </summary>
        /// <param name="claim">The claim to examine.</param>
        /// <returns>The subject if this is an Athena Subject Claim, else null.</returns>
        public static string Subject(this Claim claim)
        {
            return claim.IsAthenaSubjectClaim() ? claim.Value : null;
        }

        /// <summary>
        /// Get the first Athena Subject Claim.
        /// </summary>
        /// <param name="claimsPrincipal">The IClaimsPrincipal.</param>
        /// <returns>The first Athena Subject Claim or null.</returns>
        public static Claim FirstAthenaSubjectClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // Throws on a null principal.
            return Claim.FindFirstClaim(claimsPrincipal.Claims, AthenaSubjectClaim.ClaimTypeName);
        }
    }
}
