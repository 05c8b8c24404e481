#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Fas;
using Obrotro.DeliveryServices.CredentialWallet.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

#endregion

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Fas
{
    /// <summary>
    ///   A Claim that specifies that it has Fas Evidence available
    ///   There will be a property that identifies the evidence location in the Credential Wallet
    /// </summary>
    [Localizable(isLocalizable: false)]
    public class HasFasEvidenceClaim : Claim
    {
        /// <summary>
        ///   The name of the claim that identifies that it has Fas Evidence that can be interrogated
        /// </summary>
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.hasFasEvidence";

        /// <summary>
        ///   The data type of the claim value
        /// </summary>
        public static readonly string ValueTypeName = "string";

        /// <summary>
        ///   The name of the Property that identifies the location in the wallet of the fas evidence
        /// </summary>
        public static readonly string WalletReferenceProperty = "reference";

        /// <summary>
        ///   The name of the Property that identifies the key of the fas evidence
        /// </summary>
        public static readonly string KeyProperty = "key";

        /// <summary>
        ///   The name of the property that identifies when the fas evidence expiries
        /// </summary>
        public static readonly string ExpiryProperty = "expires";

        /// <summary>
        ///   Initializes a new instance of the <see cref="HasFasEvidenceClaim" /> class.
        /// </summary>
        /// <param name="subject"> The subject. Represents the person the Claim refers to. </param>
        public HasFasEvidenceClaim(IClaimsPrincipal subject, string issuer, string original)
            : base(subject, type: HasFasEvidenceClaim.ClaimTypeName, value: bool.FalseString,
                   valueType: HasFasEvidenceClaim.ValueTypeName, issuer: issuer, original: original, props: null) {}

        /// <summary>
        ///   Initializes a new instance of the <see cref="Claim" /> class.
        /// </summary>
        /// <param name="subject"> The subject. Represents the person the Claim refers to. </param>
        /// <param name="issuer"> The issuer of the claim. </param>
        /// <param name="original"> </param>
        /// <param name="props"> </param>
        protected HasFasEvidenceClaim(IClaimsPrincipal subject, string issuer, string original,
                                      IDictionary<string, string> props)
            : base(subject, type: HasFasEvidenceClaim.ClaimTypeName, value: bool.TrueString,
                   valueType: HasFasEvidenceClaim.ValueTypeName, issuer: issuer, original: original, props: props) {}

        /// <summary>
        ///   Create a HAS A FAS EVIDENCE Claim that identifies that the subject has some logon evidence,
        ///   such as a roaming password, associated with it.
        /// </summary>
        /// <param name="subject"> </param>
        /// <param name="issuer"> </param>
        /// <param name="evidence"> </param>
        /// <param name="lifetime"> the requested lifetime of the evidence </param>
        /// <param name="original"> </param>
        public static Claim CreateHasFasEvidenceClaim(IClaimsPrincipal subject, string issuer, string original,
                                                      LogonEvidence evidence, TimeSpan lifetime)
        {
            // When there is no evidence, the claim carries "False" and no properties. When
            // evidence is stored, it carries "True" plus the reference, key and expiry properties.
            // HasFasEvidence and GetLogonEvidence depend on this pairing.
            Tracer tracer = ClaimsSpecializationsTracer.Tracer;

            if (evidence == null)
            {
                if (tracer.TraceVerbose)
                    tracer.WriteVerbose(
                        @"[HasFasEvidenceClaim.CreateHasFasEvidenceClaim] Create HasFasEvidenceClaim for: " +
                        (subject != null ? subject.Name : @"<unknown>") + " issued by: " + issuer +
                        " with no evidence");

                // A null evidence gives a claim that is valid but empty, and nothing is written to
                // the wallet.
                return new HasFasEvidenceClaim(subject, issuer, original);
            }

            if (tracer.TraceVerbose)
            {
                // This joins the evidence keys with commas for the trace, for example keys "a" and
                // "b" give "a,b". It only runs when verbose tracing is on, so the string is not
                // built otherwise.
                string types = evidence.Aggregate(string.Empty,
                                                  (current, e) =>
                                                  current + (string.IsNullOrEmpty(current) ? "" : ",") + e.Key);

                tracer.WriteVerbose(
                    @"[HasFasEvidenceClaim.CreateHasFasEvidenceClaim] Create HasFasEvidenceClaim for: " +
                    (subject != null ? subject.Name : @"<unknown>") + " issued by: " + issuer +
                    " with evidence of type " + types);
            }
            // Storing can throw CredentialWalletException when no wallet is located. That
            // exception passes straight through rather than being turned into
            // FasEvidenceClaimInvalidException.
            Dictionary<string, string> dict = StoreEvidenceInWallet(evidence, lifetime);

            // A null or empty dictionary means encryption produced nothing, so no "True" claim is
            // built without its wallet properties.
            if (dict != null && dict.Count > 0)
                return new HasFasEvidenceClaim(subject, issuer, original, dict);

            ClaimsSpecializationsTracer.Tracer.WriteError(
                @"[HasFasEvidenceClaim.CreateHasFasEvidenceClaim] Failed to store evidence in the credential wallet.");

            throw new FasEvidenceClaimInvalidException();
        }

        /// <summary>
        ///   Gets the Credential Wallet.
        /// </summary>
        /// <returns> an initialised credential wallet </returns>
        /// <exception cref="CredentialWalletException"></exception>
        private static ICredentialWallet GetCredentialWallet()
        {
            // The wallet comes from a locator on every call, and nothing is cached here.
            ICredentialWallet wallet = CredentialWalletLocator.Wallet;

            if (wallet != null)
                return wallet;

            ClaimsSpecializationsLogger.FailedToFindWallet();
            throw new CredentialWalletException();
        }

        /// <summary>
        ///   Stores the logon evidence in the credential wallet.
        /// </summary>
        /// <param name="evidence"> The logon evidence. </param>
        /// <param name="suggestedLifetime"> The evidence lifetime. </param>
        /// <returns> </returns>
        /// <exception cref="ArgumentNullException"> </exception>
        private static Dictionary<string, string> StoreEvidenceInWallet(LogonEvidence evidence,
                                                                        TimeSpan suggestedLifetime)
        {
            if (evidence == null)
                throw new ArgumentNullException(@"evidence");

            // create a new random key
            // use it to convert the evidence data to an encrypted set of bytes
            // covert it to a base64 string
            // Generate Crypto key data
            byte[] cryptoKeyData = SymmetricCipher.GenerateNewKeyData();

            // Encrypt
            byte[] encryptedPassword = SymmetricCipher.Encrypt(evidence.ToBytes(), cryptoKeyData);
            // Nothing is stored in the wallet unless both the ciphertext and the key are
            // non-empty, so a failed encryption leaves no orphan wallet record.
            if (encryptedPassword == null || encryptedPassword.Length == 0 ||
                cryptoKeyData == null || cryptoKeyData.Length == 0)
                return null;

            // Store
            WalletRecord walletRecord = GetCredentialWallet().Store(encryptedPassword, suggestedLifetime);

            // The key is returned inside the claim and is never written to the wallet. Only the
            // ciphertext is stored, so reading the evidence back needs both the wallet record and
            // the claim. The expiry is written in round-trip "o" format in UTC, for example
            // "2000-01-01T00:00:00.0000000Z", so GetLogonEvidenceExpiry can parse it back.
            var result = new Dictionary<string, string>
                             {
                                 {
                                     WalletReferenceProperty,
                                     Convert.ToBase64String(walletRecord.Index.InnerIndex)
                                     },
                                 {
                                     KeyProperty,
                                     Cryptography.Algorithms.GetBase64String(cryptoKeyData)
                                     },
                                 {
                                     ExpiryProperty,
                                     walletRecord.Expires.ToUniversalTime().ToString(@"o")
                                     }
                             };

            return result;
        }

        /// <summary>
        ///   Gets the logon evidence from the wallet.
        /// </summary>
        /// <param name="walletReference"> The wallet reference. </param>
        /// <param name="keyData"> The key data. </param>
        /// <returns> </returns>
        /// <exception cref="PasswordNotFoundException">
        /// </exception>
        /// <exception cref="CredentialWalletException">
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        internal static LogonEvidence GetLogonEvidenceFromWallet(string walletReference, string keyData)
        {
            // Empty or whitespace-only strings are rejected with ArgumentNullException, the same
            // as null.
            if (string.IsNullOrWhiteSpace(walletReference))
                throw new ArgumentNullException(@"walletReference");

            if (string.IsNullOrWhiteSpace(keyData))
                throw new ArgumentNullException(@"keyData");

            ICredentialWallet wallet = GetCredentialWallet();
            Entry entry;

            // 1. Get Encrypted Entry from the Credential Wallet
            try
            {
                // Convert.FromBase64String throws FormatException on a malformed reference. That
                // exception is not a KeyNotFoundException, so it is not caught below.
                entry = wallet[new Index(Convert.FromBase64String(walletReference))];

                // A null entry is handled the same way as a missing index, so both end up as
                // PasswordNotFoundException.
                if (entry == null)
                    throw new KeyNotFoundException();
            }
            catch (KeyNotFoundException e)
            {
                ClaimsSpecializationsTracer.Tracer.WriteWarning(
                    "Failed to retrieve encrypted Logon Evidence from Credential Wallet for index: " + walletReference);
                throw new PasswordNotFoundException(Resources.FailedToRetrievePassword, e);
            }

            if (entry.EncryptedPassword == null)
            {
                ClaimsSpecializationsTracer.Tracer.WriteError(
                    @"[HasFasEvidenceClaim.GetLogonEvidenceFromWallet] Credential Wallet entry has no data stored.");
                throw new CredentialWalletException();
            }

            // 4. Decrypt Entry to recover Data
            try
            {
                // This catch-all also catches the CredentialWalletException thrown below when
                // decryption returns null, so every failure in this block reaches the caller
                // wrapped as "Decryption Error".
                byte[] decryptedData = SymmetricCipher.Decrypt(entry.EncryptedPassword,
                                                               Cryptography.Algorithms.FromBase64String(keyData));

                if (decryptedData != null)
                    return LogonEvidence.CreateFromBytes(decryptedData);

                ClaimsSpecializationsTracer.Tracer.WriteError(
                    @"[HasFasEvidenceClaim.GetLogonEvidenceFromWallet] Failed to decrypt the data.");
                throw new CredentialWalletException();
            }
            catch (Exception e)
            {
                ClaimsSpecializationsTracer.Tracer.WriteError(
                    string.Format(
                        @"Failed to decypher password from Credential Wallet for index: {0}, due to exception: {1}",
                        walletReference, e));
                throw new CredentialWalletException(@"Decryption Error", e);
            }
        }

        /// <summary>
        ///   Deletes the evidence.
        /// </summary>
        /// <param name="walletReference"> The wallet reference. </param>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        internal static void DeleteEvidence(string walletReference)
        {
            if (string.IsNullOrWhiteSpace(walletReference))
                throw new ArgumentNullException(@"walletReference");

            // The reference has to be the same base64 text that StoreEvidenceInWallet produced
            // from the record index.
            GetCredentialWallet().Delete(new Index(Convert.FromBase64String(walletReference)));
        }

        /// <summary>
        ///   Determines whether [is has fas evidence claim].
        /// </summary>
        /// <param name="claim"> The claim. </param>
        /// <returns> </returns>
        public static bool IsHasFasEvidenceClaim(Claim claim)
        {
            // This null-checking wrapper exists because the extension methods below dereference
            // the claim without checking it for null.
            return claim != null && claim.IsHasFasEvidenceClaim();
        }

        /// <summary>
        ///   Determines whether the has fas evidence claim has fas evidence.
        /// </summary>
        /// <param name="claim"> The claim. </param>
        /// <returns> </returns>
        public static bool HasFasEvidence(Claim claim)
        {
            return claim != null && claim.HasFasEvidence();
        }

        /// <summary>
        ///   Gets the expiry time for a specified has logon evidence claim
        /// </summary>
        /// <param name="claim"> The claim. </param>
        /// <returns> </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static DateTime GetExpiry(Claim claim)
        {
            if (claim == null)
                throw new ArgumentNullException(@"claim");

            return claim.GetLogonEvidenceExpiry();
        }

        /// <summary>
        ///   Gets the logon evidence.
        /// </summary>
        /// <param name="claim"> The claim. </param>
        /// <returns> </returns>
        public static LogonEvidence GetLogonEvidence(Claim claim)
        {
            return claim == null ? null : claim.GetLogonEvidence();
        }

        /// <summary>
        ///   Deletes the evidence.
        /// </summary>
        /// <param name="claim"> The claim. </param>
        public static void DeleteEvidence(Claim claim)
        {
            if (claim != null)
                claim.DeleteLogonEvidence();
        }
    }

    /// <summary>
    ///   Extensions for managing Claims that may have associated fas evidence.
    /// </summary>
    public static class HasFasEvidenceClaimExtensions
    {
        /// <summary>
        ///   Determines whether this instance is has fas evidence claim.
        /// </summary>
        /// <param name="claim"> The claim. </param>
        /// <returns> </returns>
        public static bool IsHasFasEvidenceClaim(this Claim claim)
        {
            // The match is ordinal and case-sensitive, so a claim type that differs only in case
            // is not treated as this claim.
            return
                string.Equals(claim.ClaimType, HasFasEvidenceClaim.ClaimTypeName, StringComparison.Ordinal);
        }

        /// <summary>
        ///   Determines whether the specified Has Fas Evidence Claim has some logon evidence associated with it.
        /// </summary>
        /// <param name="claim"> The claim. </param>
        /// <returns> </returns>
        public static bool HasFasEvidence(this Claim claim)
        {
            // The value is compared ignoring case, so "true" and "True" both count. Any other
            // value, including "False", means there is no evidence.
            return claim.IsHasFasEvidenceClaim()
                   && string.Equals(bool.TrueString, claim.Value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///   Gets the expiry time of the specified after from the Has A Fas Evidence Claim.
        /// </summary>
        /// <param name="claim"> The claim. </param>
        /// <returns> </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// </exception>
        /// <exception cref="FasEvidenceClaimInvalidException">
        /// </exception>
        public static DateTime GetLogonEvidenceExpiry(this Claim claim)
        {
            if (!claim.IsHasFasEvidenceClaim())
                throw new ArgumentOutOfRangeException(@"claim");

            if (claim.Properties == null || !claim.Properties.ContainsKey(HasFasEvidenceClaim.ExpiryProperty))
            {
                ClaimsSpecializationsTracer.Tracer.WriteError(
                    @"[HasFasEvidenceClaimExtensions.GetLogonEvidenceExpiry] The claim has invalid properties.");
                throw new FasEvidenceClaimInvalidException();
            }

            string expiry = claim.Properties[HasFasEvidenceClaim.ExpiryProperty];
            DateTime dt;

            // DateTime.TryParse on an "o" string with a Z suffix returns local time, so the result
            // is converted from the stored UTC value.
            if (DateTime.TryParse(expiry, out dt))
                return dt;

            ClaimsSpecializationsTracer.Tracer.WriteError(
                @"[HasFasEvidenceClaimExtensions.GetLogonEvidenceExpiry] The claim has an invalid expiry time: " +
                expiry);
            throw new FasEvidenceClaimInvalidException();
        }

        /// <summary>
        ///   Gets the logon evidence from the Has A Fas Evidence Claim.
        /// </summary>
        /// <param name="claim"> The claim. </param>
        /// <returns> </returns>
        /// <exception cref="FasEvidenceClaimInvalidException">
        /// </exception>
        public static LogonEvidence GetLogonEvidence(this Claim claim)
        {
            // A claim whose value is not "True" gives null rather than an exception, even if it
            // has no properties.
            if (!claim.HasFasEvidence())
                return null;

            // Both the reference and the key are needed, because the key lives only in the claim
            // and the ciphertext lives only in the wallet.
            if (claim.Properties == null
                || !claim.Properties.ContainsKey(HasFasEvidenceClaim.WalletReferenceProperty)
                || !claim.Properties.ContainsKey(HasFasEvidenceClaim.KeyProperty))
            {
                ClaimsSpecializationsTracer.Tracer.WriteError(
                    @"[HasFasEvidenceClaimExtensions.GetLogonEvidence] The claim has invalid properties.");
                throw new FasEvidenceClaimInvalidException();
            }

            return HasFasEvidenceClaim.GetLogonEvidenceFromWallet(
                claim.Properties[HasFasEvidenceClaim.WalletReferenceProperty],
                claim.Properties[HasFasEvidenceClaim.KeyProperty]);
        }

        /// <summary>
        ///   Deletes the logon evidence related to the specified Has A Fas Evidence Claim, if the claim has any evidence.
        /// </summary>
        /// <param name="claim"> The claim. </param>
        public static void DeleteLogonEvidence(this Claim claim)
        {
            // Every case where there is nothing to delete is skipped silently. Only a reference
            // that is present but invalid, or a failure in the wallet, raises an exception.
            if (!claim.HasFasEvidence())
            {
                ClaimsSpecializationsTracer.Tracer.WriteVerbose(
                    @"[HasFasEvidenceClaim.DeleteEvidence] Claim has no evidence...do nothing");
                return;
            }

            // get the wallet reference
            if (claim.Properties != null && claim.Properties.ContainsKey(HasFasEvidenceClaim.WalletReferenceProperty))
            {
                string walletReference = claim.Properties[HasFasEvidenceClaim.WalletReferenceProperty];

                if (!string.IsNullOrEmpty(walletReference))
                {
                    HasFasEvidenceClaim.DeleteEvidence(walletReference);
                    ClaimsSpecializationsTracer.Tracer.WriteVerbose(
                        @"[HasFasEvidenceClaim.DeleteEvidence] The FAS evidence was deleted.");
                }
                else
                {
                    if (ClaimsSpecializationsTracer.Tracer.TraceVerbose)
                        ClaimsSpecializationsTracer.Tracer.WriteVerbose(
                            @"[HasFasEvidenceClaim.DeleteEvidence] Claim has invalid properties: Wallet reference is null");
                }
            }
            else
            {
                if (ClaimsSpecializationsTracer.Tracer.TraceVerbose)
                    ClaimsSpecializationsTracer.Tracer.WriteVerbose(
                        @"[HasFasEvidenceClaim.DeleteEvidence] Claim has invalid properties, so do nothing.");
            }
        }


        /// <summary>
        ///   Retrieves the Has A Fas Evidence claims contained in the specified claims principal.
        /// </summary>
        /// <param name="claimsPrincipal"> The claims principal. </param>
        /// <returns> a list of has A Fas Evidence claims </returns>
        public static List<Claim> HasFasEvidenceClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // This throws NullReferenceException on a null principal, because no guard is done
            // here.
            return Claim.FindClaims(claimsPrincipal.Claims, HasFasEvidenceClaim.ClaimTypeName);
        }

        /// <summary>
        ///   Retrieves the first Has A FAS Evidence claim in the specified claims principal.
        /// </summary>
        /// <param name="claimsPrincipal"> The claims principal. </param>
        /// <returns> the first has a FAS Evidence claim or null </returns>
        public static Claim FirstHasFasEvidenceClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, HasFasEvidenceClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
