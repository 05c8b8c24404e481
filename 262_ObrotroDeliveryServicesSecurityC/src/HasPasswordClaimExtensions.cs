using System;
using System.Collections.Generic;
using System.Security.Principal;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
using System.Linq;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// This is basically a helper class that adds contextually specific HasPasswordClaim
    /// methods to a generic Claim.  
    /// </summary>
    public static class HasPasswordClaimExtensions
    {

        /// <summary>
        /// Indicates whether a claim is a HasPasswordClaim
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim is a HasPasswordClaim, false otherwise</returns>
        public static bool IsHasPasswordClaim(this Claim claim)
        {
            // The type must match exactly, including case. A null claim throws here.
            return string.CompareOrdinal(claim.ClaimType, HasPasswordClaim.ClaimTypeName) == 0;
        }

        /// <summary>
        /// Indicates whether a claim has a password associated with it
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim has a password associated with it. Implies 
        /// <code>
        /// claim.IsHasPasswordClaim() == true.
        /// </code></returns>
        public static bool HasPassword(this Claim claim)
        {
            // The value is compared ignoring case, so "true" and "TRUE" also count. Any other
            // value, including null, means no password.
            return IsHasPasswordClaim(claim) && string.Compare(bool.TrueString, claim.Value, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// The expiry of the password in a password claim.
        /// The password for the claim becomes unavailable after this time.
        /// </summary>
        /// <param name="claim">Password claim</param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the claim has no password</exception>
        /// <exception cref="PasswordClaimInvalidException">Thrown if for some reason
        /// the properties of the claim don't appear to be valid.</exception>
        /// <returns>Expiry time</returns>
        public static DateTime GetExpiry(this Claim claim)
        {
            // Unlike the context claim, a claim without a password throws here instead of
            // returning DateTime.MinValue.
            if (!HasPassword(claim)) throw new ArgumentOutOfRangeException("claim", Resources.ClaimIsNotHasPassword);

            // All three properties are required even though only expires is read, so an expiry is
            // reported only for a claim that GetPassword could also use.
            if (claim.Properties == null ||
                !claim.Properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty) ||
                !claim.Properties.ContainsKey(HasPasswordClaim.KeyProperty) ||
                !claim.Properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
            {
                ClaimsSpecializationsLogger.HasPasswordClaimInvalidProperties(claim.Properties);
                throw new PasswordClaimInvalidException(Resources.HasPasswordClaimInvalidProperties);
            }

            DateTime retVal;
            string s = claim.Properties[HasPasswordClaim.ExpiryProperty];
            // A stored value ending in "Z" comes back from TryParse converted to local time, not
            // as a UTC value.
            if (DateTime.TryParse(s, out retVal)) return retVal;

            ClaimsSpecializationsLogger.HasPasswordClaimInvalidExpiry(s);
            throw new PasswordClaimInvalidException(ClaimsSpecializationsLocaliser.HasPasswordClaimInvalidExpiry(s));
        }

        /// <summary>
        /// Gets the password from the claim.  The claim contains information specifying where to find
        /// the encrypted password, the password decipher key and when the password expires.
        /// </summary>
        /// <param name="claim">Password claim</param>
        /// <exception cref="PasswordClaimInvalidException">Thrown if for some reason
        /// the properties of the claim don't appear to be valid.</exception>
        /// <returns>
        /// String containing the password value, or <c>null</c> if the claim has no password.
        /// </returns>
        public static string GetPassword(this Claim claim)
        {
            // A claim without a password gives null without its properties being inspected. A True
            // claim with missing properties throws below instead.
            if (!HasPassword(claim)) return null;

            if (claim.Properties == null || 
                !claim.Properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty) ||
                !claim.Properties.ContainsKey(HasPasswordClaim.KeyProperty) ||
                !claim.Properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
            {
                ClaimsSpecializationsLogger.HasPasswordClaimInvalidProperties(claim.Properties);
                throw new PasswordClaimInvalidException(Resources.HasPasswordClaimInvalidProperties);
            }

            string walletReference = claim.Properties[HasPasswordClaim.WalletReferenceProperty];
            string decipherKey = claim.Properties[HasPasswordClaim.KeyProperty];
            string expires = claim.Properties[HasPasswordClaim.ExpiryProperty];

            DateTime expiresDate;
            // Expiry is parsed before the wallet call, so a malformed expiry throws
            // PasswordClaimInvalidException and the wallet is never contacted.
            if (!DateTime.TryParse(expires, out expiresDate))
            {
                ClaimsSpecializationsLogger.HasPasswordClaimInvalidExpiry(expires);
                throw new PasswordClaimInvalidException(ClaimsSpecializationsLocaliser.HasPasswordClaimInvalidExpiry(expires));
            }

            return CredentialWalletImpl.GetPassword(walletReference, decipherKey, expiresDate);
        }

        /// <summary>
        /// Deletes the password from the credential wallet.
        /// </summary>
        /// <param name="claim">
        /// Up to date password claim
        /// </param>
        public static void DeletePassword(this Claim claim)
        {
            Tracer t = ClaimsSpecializationsTracer.Tracer;

            if (!HasPassword(claim))
            {
                t.WriteVerbose("[HasPasswordClaim.DeletePassword] Claim has no password...do nothing");
                return;
            }

            // Deletion requires all three properties to be present, though only the reference and
            // key are read.
            if (claim.Properties != null &&
                claim.Properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty) &&
                claim.Properties.ContainsKey(HasPasswordClaim.KeyProperty) &&
                claim.Properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
            {
                string walletReference = claim.Properties[HasPasswordClaim.WalletReferenceProperty];
                string decipherKey = claim.Properties[HasPasswordClaim.KeyProperty];

                // Both the reference and the key must be non-empty before anything is deleted.
                // Only the reference is passed to the wallet.
                if (!string.IsNullOrEmpty(walletReference) && !string.IsNullOrEmpty(decipherKey))
                {
                    CredentialWalletImpl.DeletePassword(walletReference);
                    t.WriteVerbose("[HasPasswordClaim.DeletePassword] Password deleted.");
                }
                else
                {
                    if (t.TraceVerbose)
                    {
                        t.WriteVerbose("[HasPasswordClaim.DeletePassword] Claim has invalid properties, so do nothing;");
                        if (string.IsNullOrEmpty(walletReference)) t.WriteVerbose("\tWallet reference is empty");
                        if (string.IsNullOrEmpty(decipherKey)) t.WriteVerbose("\tDecipher key date is empty");
                    }
                }
            }
            else
            {
                if (t.TraceVerbose)
                {
                    t.WriteVerbose("[HasPasswordClaim.DeletePassword] Claim has invalid properties, so do nothing;");
                    // A null or empty property set is reported differently from one that lacks
                    // particular keys.
                    if (claim.Properties != null && claim.Properties.Count > 0)
                    {
                        if (!claim.Properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty)) t.WriteVerbose("\tClaim has no wallet reference property");
                        if (!claim.Properties.ContainsKey(HasPasswordClaim.KeyProperty)) t.WriteVerbose("\tClaim has no decipher key property");
                        if (!claim.Properties.ContainsKey(HasPasswordClaim.ExpiryProperty)) t.WriteVerbose("\tClaim has no expiry property");
                    }
                    else
                    {
                        t.WriteError("\tClaim has no properties;");
                    }
                }
            }
        }

        /// <summary>
        /// Select all <see cref="HasPasswordClaim"/> instances from a <c>IClaimsPrincipal</c>
        /// </summary>
        /// <param name="claimsPrincipal">Principal to be searched</param>
        /// <returns>A list of <see cref="HasPasswordClaim"/> instances found in the <see name="claimsPrincipal">IClaimsPrincipal</see>'s collection of claims</returns>
        public static List<Claim> HasPasswordClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // A null principal throws here because its Claims are read without a check.
            return Claim.FindClaims(claimsPrincipal.Claims, HasPasswordClaim.ClaimTypeName);
        }

        /// <summary>
        /// Select the first <see cref="HasPasswordClaim"/> instance from a <c>IClaimsPrincipal</c>
        /// </summary>
        /// <param name="claimsPrincipal">Principal to be searched</param>
        /// <returns>The first <see cref="HasPasswordClaim"/> instance found in the <see name="claimsPrincipal">IClaimsPrincipal</see>'s collection of claims, or null</returns>
        public static Claim FirstHasPasswordClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // Gives null when no such claim exists. Which claim counts as first follows the order
            // FindClaims returns.
            return Claim.FindClaims(claimsPrincipal.Claims, HasPasswordClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
