using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Security.Cryptography;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// A credential-specific specialization of Claim
    /// </summary>
    [Localizable(false)]
    public class AuthenticationContextReferenceClaim : Claim
    {

        /// <summary>
        /// AuthenticationContext claim type name
        /// </summary>
        [Localizable(false)]
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.authenticationContextReference";

        /// <summary>
        /// Claim constructor
        /// </summary>
        /// <param name="subject">The subject of the assertion - the entity the claim describes</param>
        /// <param name="authenticationContextType">The value of the claim - a reference to the
        /// stored authentication context.
        /// </param>
        /// <param name="issuer">The issuer of the claim - always the name of this authenticator</param>
        /// <param name="original">The original issuer (before namespacing)</param>
        /// <param name="props">The complete set of keys and values corresponding to authentication context
        ///  properties.  The following are well-known keys &amp; well-known values.
        /// <list type="table">
        /// <listheader>
        ///     <term>key</term>
        ///     <description>value</description>
        /// </listheader>
        /// <item>
        ///  <term>contextType</term>
        ///     <description>Authentication query against which authentication was 
        /// performed.  This parameter MUST be one of the known <a href="Obrotro.DeliveryServices.Security.DirectoryAuthenticationQueryType.html">DirectoryAuthenticationQueryType</a> values.
        /// </description>
        /// </item>
        /// <item>
        ///     <term>key</term>
        ///     <description>
        ///         Key used to encrypt the stored authentication context, serialized to a
        ///         base-64 encoded string.
        /// </description>
        /// </item>
        /// <item>
        ///     <term>expires</term>
        ///     <description>UTC string representation of the expiry date after which the
        /// stored authentication context is no longer valid.</description>
        /// </item>
        /// </list>
        /// The requestor will typically inspect the Claim Type to see what the nature of the
        /// authentication was.   Eg: for something like a "password-changed" authentication
        /// query, the password properties may indicate the new passwords secret key and
        /// timeframe.
        /// </param>
        protected AuthenticationContextReferenceClaim(IClaimsPrincipal subject, string authenticationContextType, string issuer, string original, IDictionary<string, string> props)
            : base(subject, ClaimTypeName, authenticationContextType, ValueTypeName, issuer, original, props)
        {
        }

        /// <summary>The <c>string</c> value used for the value of an AuthenticationContextReference <see cref="Claim"/></summary>
        public static readonly string ValueTypeName = "string";

        /// <summary>The key used for the authentication context type property in an <see cref="AuthenticationContextReferenceClaim"/> property collection</summary>
        public static readonly string AuthenticationContextTypeProperty = "contextType";

        /// <summary>The key used for the AES key property in an <see cref="AuthenticationContextReferenceClaim"/> property collection</summary>
        public static readonly string KeyProperty = "key";

        /// <summary>The key used for the expires property in an <see cref="AuthenticationContextReferenceClaim"/> property collection</summary>
        public static readonly string ExpiryProperty = "expires";

        /// <summary>
        /// Creates an authenticationContext reference claim 
        /// </summary>
        /// <param name="subject">
        /// The subject of the claim - this is the entity that the 
        /// claim describes.  A subject can be a simple name, it can be a 
        /// user name under a directory domain, or it can be any other entity such as
        /// a signup request id, tracking code etc.
        /// </param>
        /// <param name="authenticationContext">Authentication-specific context data - for example, a user's new password</param>
        /// <param name="authenticationContextType">An authentication type corresponding to this context data.
        /// Examples might be: "changePassword", "changeExpiredPassword", "singleUseCode", etc.</param>
        /// <param name="issuer">The issuer of the claim - always the name of this authenticator</param>
        /// <param name="original">The (un-namespaced) name of this authenticator</param>
        /// <param name="lifetime">The lifetime for which the context is to remain valid.  "Short" lifetimes are prefered for context where
        /// possible, but this isn't always predictable, so the caller has some control over the lifetime of the record</param>
        /// <returns>A claim representing the context of some authentication operation</returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if:
        /// <list type="bullet">
        /// <item><paramref name="authenticationContext"/> is a <see langword="null"/> reference or empty</item>
        /// </list></exception>
        public static Claim CreateAuthenticationContextReferenceClaim(IClaimsPrincipal subject, string authenticationContext, string authenticationContextType, string issuer, string original, TimeSpan lifetime)
        {
            // Null and empty are both rejected here, so an empty context never reaches the wallet.
            // StoreAuthenticationContext repeats only the null check.
            if (string.IsNullOrEmpty(authenticationContext)) throw new ArgumentNullException("authenticationContext");

            string reference;
            Dictionary<string, string> dict;


            // The claim is built only after the ciphertext is already in the wallet. The reference
            // becomes the claim's value and the dictionary becomes its properties.
            if (StoreAuthenticationContext(authenticationContext, authenticationContextType, lifetime, out reference, out dict))
            {
                return new AuthenticationContextReferenceClaim(subject, reference, issuer, original, dict);
            }
            else
            {
                // A failed store is logged before the generic exception is thrown, so the failure
                // is recorded even if the caller catches and discards the exception.
                ClaimsSpecializationsLogger.FailedToStoreAuthenticationContext();
                throw new Exception(Resources.FailedToStoreAuthenticationContext);
            }
        }

        /// <summary>
        /// Stores an authentication context &amp; returns a reference id and key/value pairs to encode
        /// in an AuthenticationContextReference claim corresponding to this context.
        /// </summary>
        /// <param name="authenticationContext">The authentication context data to be stored</param>
        /// <param name="authenticationContextType">The authentication handler-specific context type.  Examples
        /// would be "changePassword" or "changeExpiredPassword"</param>
        /// <param name="suggestedLifetime">The expected lifetime of the reference - context should be expected to 
        /// disappear after this period of time.</param>
        /// <param name="reference">A reference to the context that was stored</param>
        /// <param name="properties">Set of properties for the associated claim</param>
        /// <returns>
        /// <see langword="true"/> if the context was successfully stored, <see langword="false"/>
        /// if there was an issue storing the context in the wallet.  
        /// </returns>
        static bool StoreAuthenticationContext(string authenticationContext, string authenticationContextType, TimeSpan suggestedLifetime, out string reference, out Dictionary<string, string> properties)
        {
            // This guards callers inside the class. The public factory has already rejected both
            // null and empty.
            if (authenticationContext == null) throw new ArgumentNullException("authenticationContext");

            // A fresh key is generated for every stored context, so each wallet record can be read
            // only with the key carried in its own claim.
            byte[] keyData = Algorithms.SymmetricCipher.GenerateNewKeyData();
            // Only ciphertext is handed to the wallet. The key leaves this method only through the
            // returned properties.
            string cipherText = Algorithms.SymmetricCipher.EncryptString(authenticationContext, keyData, false);
            // An empty ciphertext or key means encryption produced nothing usable. Returning false
            // with both outputs null makes the caller throw instead of storing a record nobody
            // could decrypt.
            if (string.IsNullOrEmpty(cipherText) || keyData == null || keyData.Length == 0)
            {
                reference = null;
                properties = null;
                return false;
            }

            // The record's own Expires, not the suggested lifetime, is what goes into the claim,
            // so the claim reports the expiry the wallet actually applied.
            Obrotro.DeliveryServices.CredentialWallet.Contract.WalletRecord theRecord = CredentialWalletImpl.Store(cipherText, suggestedLifetime);
            // The claim value is the record's inner index in base-64. DeleteAuthenticationContext
            // later hands this same string back to the wallet.
            reference = Convert.ToBase64String(theRecord.Index.InnerIndex);
            // Expiry is written in round-trip "o" form in UTC, for example
            // yyyy-MM-ddTHH:mm:ss.fffffffZ, so GetAuthenticationContextReferenceExpiry can parse
            // it back without depending on a culture-specific date layout.
            Dictionary<string, string> newDict = new Dictionary<string, string>()
            {
                { KeyProperty, Algorithms.GetBase64String(keyData) },
                {ExpiryProperty, theRecord.Expires.ToUniversalTime().ToString("o")}
            };

            // The context type is added even when it is null, so a null type is stored as a null
            // value rather than omitted. The three keys are distinct, so Add cannot hit a
            // duplicate.
            newDict.Add(AuthenticationContextTypeProperty, authenticationContextType);
            properties = newDict;
            return true;
        }

        /// <summary>
        /// Indicates whether a claim is an AuthenticationContextReferenceClaim
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim is an AuthenticationContextReferenceClaim, false otherwise</returns>
        public static bool IsAuthenticationContextReferenceClaim(Claim claim)
        {
            // A null claim is reported as not matching instead of throwing, unlike GetExpiry and
            // GetAuthenticationContext below.
            return claim == null ? false : claim.IsAuthenticationContextReferenceClaim();
        }

        /// <summary>
        /// Indicates whether the claim has an authentication context
        /// </summary>
        /// <param name="claim">Claim to check</param>
        /// <returns>True if the claim has an authentication context, false otherwise</returns>
        public static bool HasAuthenticationContext(Claim claim)
        {
            // A null claim is reported as having no context instead of throwing.
            return claim == null ? false : claim.HasAuthenticationContext();
        }

        /// <summary>
        /// The expiry of the authentication context in an authentication context claim.
        /// The context for the claim becomes unavailable after this time.
        /// </summary>
        /// <param name="claim">Authentication Context claim</param>
        /// <returns>Expiry time</returns>
        public static DateTime GetExpiry(Claim claim)
        {
            // Null is rejected here because the extension method dereferences the claim without
            // checking.
            if (claim == null) throw new ArgumentNullException("claim");
            return claim.GetAuthenticationContextReferenceExpiry();
        }

        /// <summary>
        /// Gets the authentication context in an AuthenticationContextReferenceClaim
        /// </summary>
        /// <param name="claim">The claim to be checked for an authentication context</param>
        /// <returns>The authentication context of the claim, if is an AuthenticationContextReferenceClaim
        /// and hasn't expired; null otherwise</returns>
        public static string GetAuthenticationContext(Claim claim)
        {
            // Null is rejected here because the extension method dereferences the claim without
            // checking.
            if (claim == null) throw new ArgumentNullException("claim");
            return claim.GetAuthenticationContext();
        }

        /// <summary>
        /// Deletes the authentication context
        /// </summary>
        /// <param name="claim">The authentication context reference claim to be checked for authentication context</param>
        public static void DeleteAuthenticationContextReference(Claim claim)
        {
            // Deleting through a null claim does nothing, so cleanup code can call this
            // unconditionally.
            if (claim == null) return;
            claim.DeleteAuthenticationContext();
        }
    }

}
