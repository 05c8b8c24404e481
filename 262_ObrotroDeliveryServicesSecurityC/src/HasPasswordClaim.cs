using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Principal;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{

    /// <summary>
    /// A credential-specific specialization of Claim
    /// </summary>
    [Localizable(false)]
    public class HasPasswordClaim : Claim
    {

        /// <summary>
        /// Password claim type name
        /// </summary>
        [Localizable(false)]
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.hasPassword";

        /// <summary>
        /// Default constructor for a HasPasswordClaim
        /// </summary>
        /// <param name="subject">The subject of the claim (the entity this claim describes)</param>
        /// <param name="issuer">The entity that issued this claim</param>
        /// <param name="original">The original entity (not namespaced) that issued this claim</param>
        public HasPasswordClaim(IClaimsPrincipal subject, string issuer, string original)
            : base(subject, ClaimTypeName, bool.FalseString, ValueTypeName, issuer, original, (IDictionary<string, string>)null)
        { }


        /// <summary>
        /// Claim constructor
        /// </summary>
        /// <param name="subject">The subject of the assertion - the entity the claim describes</param>
        /// <param name="issuer">The issuer of the claim - always the name of this authenticator</param>
        /// <param name="original">The original issuer (before namespacing)</param>
        /// <param name="props">The complete set of keys and values corresponding to password properties.  The following are well-known keys, with well-known values.
        /// <list type="table">
        /// <listheader>
        ///     <term>key</term>
        ///     <description>value</description>
        /// </listheader>
        /// <item>
        ///     <term>reference</term>
        ///     <description>Reference to the encrypted password in the wallet
        /// </description>
        /// </item>
        /// <item>
        ///     <term>key</term>
        ///     <description>Key used to decipher the password
        /// </description>
        /// </item>
        /// <item>
        ///     <term>expires</term>
        ///     <description>Expiry date of the password in the wallet
        /// </description>
        /// </item>
        /// </list>
        /// </param>
        protected HasPasswordClaim(IClaimsPrincipal subject, string issuer, string original, IDictionary<string, string> props)
            : base(subject, ClaimTypeName, bool.TrueString, ValueTypeName, issuer, original, props)
        { }

        /// <summary>The <c>string</c> value used for the value of a HasPassword <see cref="Claim"/></summary>
        public static readonly string ValueTypeName = "string";

        /// <summary>The key used for the password wallet reference property in a <see cref="HasPasswordClaim"/> property collection</summary>
        public static readonly string WalletReferenceProperty = "reference";
        
        /// <summary>The key used for the decipher key property in a <see cref="HasPasswordClaim"/> property collection</summary>
        public static readonly string KeyProperty = "key";
        
        /// <summary>The key used for the expires property in a <see cref="HasPasswordClaim"/> property collection</summary>
        public static readonly string ExpiryProperty = "expires";

        /// <summary>
        /// Creates a claim whose properties store the information required to retrieve a password
        /// from the wallet.  This enables the encrypted version of the password to be saved in
        /// the wallet, while the claim is passed around in the system to give consumers a chance
        /// to determine whether the password is available, in what form and for other constraints
        /// such as the claim time-out.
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
        /// <param name="password">The password to save in the wallet; if <see langword="null"/>, a claim
        /// without a password is created</param>
        /// <param name="lifetime">The lifetime of the password in the wallet - indicates the
        /// lifetime of this claim</param>
        /// <returns>A claim representing a password which can be retrieved via the wallet.</returns>
        /// <exception cref="Exception">Thrown if the password could not be stored in the wallet</exception>
        public static Claim CreateHasPasswordClaim(IClaimsPrincipal subject, string issuer, string original, string password, TimeSpan lifetime)
        {
            Tracer t = ClaimsSpecializationsTracer.Tracer;

            // Only null means "no password". An empty string is stored in the wallet like any
            // other password.
            if (password == null)
            {
                // Checking TraceVerbose first avoids building the format string when verbose
                // tracing is off.
                if (t.TraceVerbose)
                {
                    // A null subject is written as "<unknown>" so this trace line does not
                    // dereference it.
                    t.WriteVerbose(string.Format("[HasPasswordClaim.CreateHasPasswordClaim] Create HasPasswordClaim for: {0} issued by: {1} with no password", subject == null ? "<unknown>" : ((IIdentity)subject).Name, issuer));
                }
                return new HasPasswordClaim(subject, issuer, original);
            }


            // The returned dictionary becomes the claim's properties as it stands. GetPassword
            // later requires reference, key and expires in it.
            Dictionary<string, string> props = CredentialWalletImpl.StorePassword(password, lifetime);
            // A null or empty dictionary is treated as a failed store, so a True password claim is
            // never created without properties.
            if (props != null && props.Count > 0)
            {
                return new HasPasswordClaim(subject, issuer, original, props);
            }

            // The failure is logged before the generic exception is thrown, so it is recorded even
            // if the exception is caught.
            ClaimsSpecializationsLogger.FailedToStorePassword();
            throw new Exception(Resources.FailedToStorePassword);
        }

        /// <summary>
        /// Indicates whether a claim is a HasPasswordClaim
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim is a HasPasswordClaim, false otherwise</returns>
        public static bool IsHasPasswordClaim(Claim claim)
        {
            // A null claim is reported as not matching instead of throwing.
            return claim == null ? false : claim.IsHasPasswordClaim();
        }

        /// <summary>
        /// Indicates whether the claim has an associated password
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim has a password, false otherwise</returns>
        public static bool HasPassword(Claim claim)
        {
            // A null claim is reported as having no password instead of throwing.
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
            // Null is rejected here because the extension method dereferences the claim without
            // checking.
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
            // Null is rejected here because the extension method dereferences the claim without
            // checking.
            if (claim == null) throw new ArgumentNullException("claim");
            return claim.GetPassword();
        }

        /// <summary>
        /// Deletes the password from the wallet
        /// </summary>
        /// <param name="claim">Password claim containing the password to delete</param>
        public static void DeletePassword(Claim claim)
        {
            // Deleting through a null claim does nothing, so cleanup code can call this
            // unconditionally.
            if (claim == null) return;
            claim.DeletePassword();
        }

    }
}
