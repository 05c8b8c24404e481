using System;
using System.Collections.Generic;
using System.Web;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// This is basically a helper class that adds contextually specific AuthenticationContextReferenceClaim
    /// methods to a generic Claim.  
    /// </summary>
    public static class AuthenticationContextReferenceClaimExtensions
    {
        /// <summary>
        /// Indicates whether a claim is an AuthenticationContextReferenceClaim
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim is an AuthenticationContextReferenceClaim, false otherwise</returns>
        public static bool IsAuthenticationContextReferenceClaim(this Claim claim)
        {
            // The type must match exactly, including case. The claim is dereferenced, so a null
            // claim throws here; the static wrappers check for null first.
            return string.CompareOrdinal(claim.ClaimType, AuthenticationContextReferenceClaim.ClaimTypeName) == 0;
        }

        /// <summary>
        /// Indicates whether a claim has an AuthenticationContext
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim has an authentication context, false otherwise.  Implies that 
        /// <code>
        /// claim.IsAuthenticationContextReferenceClaim() == true.
        /// </code></returns>
        public static bool HasAuthenticationContext(this Claim claim)
        {
            // Only the key and expiry properties are required. contextType is optional and is not
            // checked.
            return IsAuthenticationContextReferenceClaim(claim) && claim.Properties != null &&
                   claim.Properties.ContainsKey(AuthenticationContextReferenceClaim.KeyProperty) &&
                   claim.Properties.ContainsKey(AuthenticationContextReferenceClaim.ExpiryProperty);
        }

        /// <summary>
        /// The expiry of the authentication context in an authentication context claim.
        /// The context for the claim becomes unavailable after this time.
        /// </summary>
        /// <param name="claim">AuthenticationContext claim</param>
        /// <returns>Expiry timestamp, or the default <see cref="DateTime"/> value if
        /// <c>claim.HasAuthenticationContext()</c> returns <c>false</c></returns>
        /// <exception cref="AuthenticationContextReferenceClaimInvalidException">If the claim's "expiry" property is not a valid <see cref="DateTime"/> value</exception>
        public static DateTime GetAuthenticationContextReferenceExpiry(this Claim claim)
        {
            // A claim without context yields DateTime.MinValue. Only an expiry that is present but
            // unparsable throws.
            if (!HasAuthenticationContext(claim)) return DateTime.MinValue;
            DateTime retVal;
            string s = claim.Properties[AuthenticationContextReferenceClaim.ExpiryProperty];
            // A stored value ending in "Z" comes back from TryParse converted to local time, not
            // as a UTC value.
            if (DateTime.TryParse(s, out retVal)) return retVal;

            ClaimsSpecializationsLogger.AuthenticationContextReferenceClaimInvalidExpiry(s);
            // The bad value is logged before throwing, so it is recorded even if the exception is
            // caught higher up.
            throw new AuthenticationContextReferenceClaimInvalidException(ClaimsSpecializationsLocaliser.AuthenticationContextReferenceClaimInvalidExpiry(s));
        }

        /// <summary>
        /// Gets the authentication contextType property of the Authentication context
        /// </summary>
        /// <param name="claim">The claim to be checked for an authentication context</param>
        /// <returns>The context type property of the authentication context of the claim, if is 
        /// an AuthenticationContextReferenceClaim; null otherwise</returns>
        public static string GetAuthenticationContextType(this Claim claim)
        {
            // Returns null for the wrong claim type, for missing properties, for a missing
            // contextType, and when the stored type was itself null.
            return !IsAuthenticationContextReferenceClaim(claim) || claim.Properties == null || !claim.Properties.ContainsKey(AuthenticationContextReferenceClaim.AuthenticationContextTypeProperty)
                ? null
                : claim.Properties[AuthenticationContextReferenceClaim.AuthenticationContextTypeProperty];
        }

        /// <summary>
        /// Gets the authentication context in an AuthenticationContextReferenceClaim
        /// </summary>
        /// <param name="claim">The claim to be checked for an authentication context</param>
        /// <returns>The authentication context of the claim, if is an AuthenticationContextReferenceClaim
        /// and hasn't expired; null if the claim is not an AuthenticationContextReferenceClaim, and an
        /// empty string if the claim lacks the authentication context properties</returns>
        public static string GetAuthenticationContext(this Claim claim)
        {
            // Null means "not this claim type". The empty string below means the right type with
            // incomplete properties, so callers can tell the two cases apart.
            if (!IsAuthenticationContextReferenceClaim(claim)) return null;

            if (claim.Properties == null ||
                !claim.Properties.ContainsKey(AuthenticationContextReferenceClaim.KeyProperty) ||
                !claim.Properties.ContainsKey(AuthenticationContextReferenceClaim.ExpiryProperty))
            {
                return string.Empty;
            }

            // The claim value is the wallet reference. Expiry is parsed before the wallet call, so
            // a malformed expiry throws AuthenticationContextReferenceClaimInvalidException and
            // the wallet is never contacted.
            return CredentialWalletImpl.GetAndDecrypt(claim.Value, claim.Properties[AuthenticationContextReferenceClaim.KeyProperty], claim.GetAuthenticationContextReferenceExpiry());
        }

        /// <summary>
        /// Deletes the authentication context from the credential wallet
        /// </summary>
        /// <param name="claim">
        /// Up to date authentication context claim
        /// </param>
        public static void DeleteAuthenticationContext(this Claim claim)
        {
            Tracer t = ClaimsSpecializationsTracer.Tracer;

            // Deletion requires both the key and expiry properties, even though only the claim
            // value is used to delete.
            if (!HasAuthenticationContext(claim))
            {
                t.WriteVerbose("[AuthenticationContextReference.DeleteAuthenticationContext] Claim has no authentication context...do nothing");
                return;
            }

            string wr = claim.Value;

            // An empty value points to no record, so the wallet is not called at all.
            if (!string.IsNullOrEmpty(wr))
            {
                CredentialWalletImpl.Delete(wr);
                t.WriteVerbose("[AuthenticationContextReferenceClaim.DeleteAuthenticationContext] Authentication context deleted.");
            }
            else
            {
                if (t.TraceVerbose)
                {
                    t.WriteVerbose("[AuthenticationContextReferenceClaim.DeleteAuthenticationContext] Claim contained an invalid wallet reference.");
                }
            }


            return;
        }

        /// <summary>
        /// Select all <see cref="AuthenticationContextReferenceClaim"/> instances from a <c>IClaimsPrincipal</c>
        /// </summary>
        /// <param name="claimsPrincipal">Principal to be searched</param>
        /// <returns>A list of <see cref="AuthenticationContextReferenceClaim"/> instances found in the <see name="claimsPrincipal">IClaimsPrincipal</see>'s collection of claims</returns>
        public static List<Claim> AuthenticationContextReferenceClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // A null principal throws here because its Claims are read without a check.
            return Claim.FindClaims(claimsPrincipal.Claims, AuthenticationContextReferenceClaim.ClaimTypeName);
        }

        /// <summary>
        /// Select the first <see cref="AuthenticationContextReferenceClaim"/> instance from a <c>IClaimsPrincipal</c>
        /// </summary>
        /// <param name="claimsPrincipal">Principal to be searched</param>
        /// <returns>The first <see cref="AuthenticationContextReferenceClaim"/> instance found in the <see name="claimsPrincipal">IClaimsPrincipal</see>'s collection of claims, or null</returns>
        public static Claim FirstAuthenticationContextReferenceClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // Gives null when no such claim exists. Which claim counts as first follows the order
            // FindClaims returns.
            return Claim.FindClaims(claimsPrincipal.Claims, AuthenticationContextReferenceClaim.ClaimTypeName).FirstOrDefault();
        }

    }

    /// <summary>
    /// Exception that gets thrown when a claim has an authentication context claim, but
    /// the assoicated properties for the claim are invalid.
    /// </summary>
    public class AuthenticationContextReferenceClaimInvalidException : Exception
    {
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        public AuthenticationContextReferenceClaimInvalidException() { }

        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        public AuthenticationContextReferenceClaimInvalidException(string message) : base(message) { }
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="message">Message to pass as part of the exception</param>
        /// <param name="exception">Original exception that is being wrapped</param>
        public AuthenticationContextReferenceClaimInvalidException(string message, Exception exception) : base(message, exception) { }

        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        /// <param name="info">Serialized Info</param>
        /// <param name="context">Context object that indicates the where and why an exception was thrown</param>
        public AuthenticationContextReferenceClaimInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

}
