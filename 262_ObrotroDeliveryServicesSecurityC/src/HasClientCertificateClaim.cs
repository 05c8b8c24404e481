using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
using CertUtil=System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{

    /// <summary>
    /// A credential-specific specialization of Claim
    /// </summary>
    [Localizable(false)]
    public class HasClientCertificateClaim : Claim
    {

        /// <summary>
        /// Client certificate claim type name
        /// </summary>
        [Localizable(false)]
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.clientcertificate";

        /// <summary>
        /// Default constructor for a HasClientCertificateClaim
        /// </summary>
        /// <param name="subject">The subject of the claim (the entity this claim describes)</param>
        /// <param name="issuer">The entity that issued this claim</param>
        /// <param name="original">The original entity (not namespaced) that issued this claim</param>
        public HasClientCertificateClaim(IClaimsPrincipal subject, string issuer, string original) 
            : base(subject, ClaimTypeName, bool.FalseString, ValueTypeName, issuer, original, (IDictionary<string, string>)null)            
        { 
        }

        /// <summary>
        /// Claim constructor
        /// </summary>
        /// <param name="subject">The subject of the assertion - the entity the claim describes</param>
        /// <param name="issuer">The issuer of the claim - always the name of this authenticator</param>
        /// <param name="original">The original issuer (before namespacing)</param>
        /// <param name="props">The complete set of keys and values corresponding to certificate properties.  The following are well-known keys, with well-known values.
        /// <list type="table">
        /// <listheader>
        ///     <term>key</term>
        ///     <description>value</description>
        /// </listheader>
        /// <item>
        ///     <term>certificate</term>
        ///     <description>Base-64 encoded client certificate data
        /// </description>
        /// </item>
        /// </list>
        /// </param>
        protected HasClientCertificateClaim(IClaimsPrincipal subject, string issuer, string original, IDictionary<string, string> props)
            : base(subject, ClaimTypeName, bool.TrueString, ValueTypeName, issuer, original, props)
        { }

        /// <summary>The <c>string</c> value used for the value of a HasClientCertificate <see cref="Claim"/></summary>
        public static readonly string ValueTypeName = "string";
        /// <summary>The key used for the certificate property in a <see cref="HasClientCertificateClaim"/> property collection</summary>
        public static readonly string CertificateProperty = "certificate";

        /// <summary>
        /// Creates a claim tracking whether or not a valid client certificate was present.
        /// </summary>
        /// <param name="subject">
        /// The subject of the claim - this is the entity that the 
        /// claim describes.  A subject can be a simple name, it can be a 
        /// user name under a directory domain, or it can be any other entity such as
        /// a signup request id, tracking code etc.
        /// </param>
        /// <param name="issuer">The issuer of the claim - always the name of this
        /// authenticator</param>
        /// <param name="original">The actual name of the issuer (before namespacing)</param>
        /// <param name="certificate">Client certificate presented by a user</param>
        /// <returns>A claim representing the state of a client certificate in a request</returns>
        public static Claim CreateHasClientCertificateClaim(IClaimsPrincipal subject, string issuer, string original, HttpClientCertificate certificate)
        {
            // A certificate that is absent or failed validation is treated exactly like no
            // certificate. The claim is created with value False and none of the rejected data is
            // kept.
            return CreateHasClientCertificateClaim(subject
                , issuer
                , original
                , certificate == null || !certificate.IsPresent || !certificate.IsValid ? null : certificate.Certificate);
        }

        /// <summary>
        /// Creates a claim tracking whether or not a client certificate was present.
        /// </summary>
        /// <param name="subject">
        /// The subject of the claim - this is the entity that the 
        /// claim describes.  A subject can be a simple name, it can be a 
        /// user name under a directory domain, or it can be any other entity such as
        /// a signup request id, tracking code etc.
        /// </param>
        /// <param name="issuer">The issuer of the claim - always the name of this
        /// authenticator</param>
        /// <param name="original">The actual name of the issuer (before namespacing)</param>
        /// <param name="certificate">Client certificate presented by a user</param>
        /// <returns>A claim representing the state of a client certificate in a request.</returns>
        public static Claim CreateHasClientCertificateClaim(IClaimsPrincipal subject, string issuer, string original, X509Certificate2 certificate)
        {
            // Only the raw encoded certificate bytes are carried forward. A null certificate
            // becomes null data and so yields a False claim.
            return CreateHasClientCertificateClaim(subject, issuer, original, certificate == null ? null : certificate.RawData);
        }

        /// <summary>
        /// Creates a claim tracking whether or not a client certificate was present.  When certificate
        /// data is supplied, it is stored base-64 encoded in the claim's properties.
        /// </summary>
        /// <param name="subject">
        /// The subject of the claim - this is the entity that the 
        /// claim describes.  A subject can be a simple name, it can be a 
        /// user name under a directory domain, or it can be any other entity such as
        /// a signup request id, tracking code etc.
        /// </param>
        /// <param name="issuer">The issuer of the claim - always the name of this
        /// authenticator</param>
        /// <param name="original">The actual name of the issuer (before namespacing)</param>
        /// <param name="certificateData">Client certificate data</param>
        public static Claim CreateHasClientCertificateClaim(IClaimsPrincipal subject, string issuer, string original, byte[] certificateData)
        {
            Tracer t = ClaimsSpecializationsTracer.Tracer;

            // Null and zero-length data both produce a False claim with no properties.
            // HasClientCertificate and Certificate() then agree that nothing is present.
            if (certificateData == null || certificateData.Length == 0)
            {
                // Checking TraceVerbose first avoids building the format string when verbose
                // tracing is off.
                if (t.TraceVerbose)
                {
                    // A null subject is written as "<unknown>" so this trace line does not
                    // dereference it.
                    t.WriteVerbose(string.Format("[HasClientCertificateClaim.CreateHasClientCertificateClaim] Create HasClientCertificateClaim for: {0} issued by: {1} with no client certificate", subject == null ? "<unknown>" : ((IIdentity)subject).Name, issuer));
                }
                return new HasClientCertificateClaim(subject, issuer, original);
            }


            // The certificate is stored base-64 encoded under "certificate", and the claim value
            // is True. Certificate() in the extensions decodes exactly this form.
            return new HasClientCertificateClaim(subject, issuer, original, new Dictionary<string, string> { { CertificateProperty, Convert.ToBase64String(certificateData) } });
        }

        /// <summary>
        /// Indicates whether a claim is a HasClientCertificateClaim
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim is a HasClientCertificateClaim, false otherwise</returns>
        public static bool IsHasClientCertificateClaim(Claim claim)
        {
            // A null claim is reported as not matching instead of throwing.
            return claim == null ? false : claim.IsClientCertificateClaim();
        }

        /// <summary>
        /// Indicates whether the claim has an associated password
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim has a password, false otherwise</returns>
        public static bool HasPassword(Claim claim)
        {
            return claim == null ? false : claim.HasPassword();
        }

        /// <summary>
        /// The expiry of the password in a password claim.
        /// The password for the claim becomes unavailable after this time.
        /// </summary>
        /// <param name="claim">Password claim</param>
        /// <exception cref="ArgumentNullException">Thrown if the claim is null</exception>
        /// <exception cref="PasswordClaimInvalidException">Thrown if the properties of the claim don't appear to be valid</exception>
        /// <returns>Expiry time</returns>
        public static DateTime GetExpiry(Claim claim)
        {
            if (claim == null) throw new ArgumentNullException("claim");
            return claim.GetExpiry();
        }

        /// <summary>
        /// Gets the password from the claim.  The claim contains information specifying where to find
        /// the encrypted password, the password decipher key and when the password expires.
        /// </summary>
        /// <param name="claim">Password claim</param>
        /// <exception cref="ArgumentNullException">Thrown if the claim is null</exception>
        /// <exception cref="PasswordClaimInvalidException">Thrown if for some reason
        /// the properties of the claim don't appear to be valid.</exception>
        /// <returns>
        /// String containing the password value, or <c>null</c> if the claim has no password.
        /// </returns>
        public static string GetPassword(Claim claim)
        {
            if (claim == null) throw new ArgumentNullException("claim");
            return claim.GetPassword();
        }

        /// <summary>
        /// Deletes the password from the wallet
        /// </summary>
        /// <param name="claim">Password claim containing the password to delete</param>
        public static void DeletePassword(Claim claim)
        {
            if (claim == null) return;
            claim.DeletePassword();
        }
    }
}
