using System;
using System.Collections.Generic;
using System.Security.Principal;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
using System.Linq;
using CertUtil = System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// This is basically a helper class that adds contextually specific HasClientCertificateClaim
    /// methods to a generic Claim.  
    /// </summary>
    public static class HasClientCertificateClaimExtensions
    {

        /// <summary>
        /// Indicates whether a claim is a ClientCertificateClaim
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim is a ClientCertificateClaim, false otherwise</returns>
        public static bool IsClientCertificateClaim(this Claim claim)
        {
            // The type must match exactly, including case. A null claim throws here.
            return string.CompareOrdinal(claim.ClaimType, HasClientCertificateClaim.ClaimTypeName) == 0;
        }

        /// <summary>
        /// Indicates whether a claim has an X509 certificate associated with it
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim has an X509 certificate associated with it. Implies 
        /// <code>
        /// claim.IsClientCertificateClaim() == true.
        /// </code></returns>
        public static bool HasClientCertificate(this Claim claim)
        {
            // The value is compared ignoring case, so "true" and "TRUE" also count. Any other
            // value, including null, counts as no certificate.
            return IsClientCertificateClaim(claim) 
                && string.Compare(bool.TrueString, claim.Value, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Retrieves the value for a named property from a client certificate claim
        /// </summary>
        /// <param name="claim">The claim to retrieve the certificate from</param>
        /// <param name="propertyName">The name of the property to retrieve</param>
        /// <returns>
        /// The value of the named property or <see langword="null"/> if the property
        /// is not found, or the claim isn't a client certificate.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if:
        /// <list type="bullet">
        /// <item><paramref name="propertyName"/> is a <see langword="null"/> reference or empty.</item>
        /// </list></exception>
        private static string GetClaimProperty(this Claim claim, string propertyName)
        {
            // This check comes first because a null key would make ContainsKey throw below.
            if (string.IsNullOrEmpty(propertyName)) throw new ArgumentNullException("propertyName");

            // The wrong claim type, absent properties and a missing key all give null.
            return !IsClientCertificateClaim(claim) || claim.Properties == null || !claim.Properties.ContainsKey(propertyName) 
                ? null 
                : claim.Properties[propertyName];
        }

        /// <summary>
        /// Extracts the certificate information from a client certificate claim
        /// </summary>
        /// <param name="claim">Claim containing a client certificate definition</param>
        /// <returns>The <see cref="CertUtil.X509Certificate2"/> structure</returns>
        public static CertUtil.X509Certificate2 Certificate(this Claim claim)
        {
            string certificateProperty = GetClaimProperty(claim, HasClientCertificateClaim.CertificateProperty);
            // A missing or empty property means there is no certificate, and no decode is
            // attempted.
            if (string.IsNullOrEmpty(certificateProperty)) return null;

            try
            {
                // Both malformed base-64 and bytes that do not form a certificate end up in the
                // catch below.
                return new CertUtil.X509Certificate2(Convert.FromBase64String(certificateProperty));
            }
            catch (Exception ex)
            {
                // Every failure is traced and turned into null, so callers cannot tell a corrupt
                // property from an absent one.
                ClaimsSpecializationsTracer.Tracer.WriteError("[HasClientCertificateClaimExtensions] Error extracting certificate: {0}", ex);
                return null;
            }
        }


        /// <summary>
        /// Select all <see cref="HasClientCertificateClaim"/> instances from a <c>IClaimsPrincipal</c>
        /// </summary>
        /// <param name="claimsPrincipal">Principal to be searched</param>
        /// <returns>A list of <see cref="HasClientCertificateClaim"/> instances found in the <see name="claimsPrincipal">IClaimsPrincipal</see>'s collection of claims</returns>
        public static List<Claim> HasClientCertificateClaims(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, HasClientCertificateClaim.ClaimTypeName);
        }


        /// <summary>
        /// Select the first <see cref="HasClientCertificateClaim"/> instance from a <c>IClaimsPrincipal</c>
        /// </summary>
        /// <param name="claimsPrincipal">Principal to be searched</param>
        /// <returns>The first <see cref="HasClientCertificateClaim"/> instance found in the <see name="claimsPrincipal">IClaimsPrincipal</see>'s collection of claims, or null</returns>
        public static Claim FirstHasClientCertificateClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, HasClientCertificateClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
