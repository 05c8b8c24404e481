/*
 * Reports claims-specialization failures twice: a plain-English line to the tracer and a localized
 * message to the event logger, under one category and a separate ID per event. Each public method
 * stands for one failure. The wallet code calls these just before throwing, so the event is
 * recorded even if the exception is later caught. The expiry and SID methods build their localized
 * text through ClaimsSpecializationsLocaliser. HasPasswordClaimInvalidProperties also traces which
 * required claim properties are missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Properties;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers
{
    // Logging class for Claims Specializations: controls all Logger calls for Claims Specializations.

    [LoggingConstantsClass]
    public static class ClaimsSpecializationsLogger
    {
        /// <summary>
        /// Category and the IDs below together identify each logged event. The IDs run from 1 to 11
        /// with no repeats, and a new event needs an unused ID.
        /// </summary>
        [LoggingCategory("Obrotro Authentication Claims Specializations")]
        public static readonly short Category = 7;

        private const short FailedToFindWalletID = 1;

        private const short PasswordNotDecodedID = 2;

        private const short PasswordNotDecipheredID = 3;

        private const short FailedToStorePasswordID = 4;

        private const short HasPasswordClaimInvalidExpiryFormatID = 5;

        private const short HasPasswordClaimInvalidPropertiesID = 6;

        private const short InvalidSIDFormatID = 7;

        private const short NotDecodedID = 8;

        private const short NotDecipheredID = 9;

        private const short FailedToStoreAuthenticationContextID = 10;

        private const short AuthenticationContextReferenceClaimInvalidExpiryFormatID = 11;

        /// <summary>
        /// This is the shared tracer instance, so its trace settings govern every Write call in
        /// this class.
        /// </summary>
        private static readonly Tracer Tracer = ClaimsSpecializationsTracer.Tracer;

        #region Failed to retrieve Credential Wallet
        public static void FailedToFindWallet()
        {
            Tracer.WriteError("Failed to obtain Credential Wallet service from the Service Locator");
            // The null argument is the exception slot; only InvalidSID passes a real exception.
            Logger.LogMessage(FailedToFindWalletID, Category, MessageType.Error, null, Resources.FailedToFindWallet);
        }
        #endregion

        #region Password not base64 decoded
        public static void PasswordNotDecoded()
        {
            Tracer.WriteError("Password retrieved from the Credential Wallet was not decoded");
            Logger.LogMessage(PasswordNotDecodedID, Category, MessageType.Error, null, Resources.PasswordNotDecoded);
        }
        #endregion

        #region Data not base64 decoded
        /// <summary>
        /// NotDecoded and NotDeciphered serve GetAndDecrypt, while the Password variants serve
        /// GetPassword, so the log IDs tell the two paths apart.
        /// </summary>
        public static void NotDecoded()
        {
            Tracer.WriteError("The data retrieved from the Credential Wallet was not decoded");
            Logger.LogMessage(NotDecodedID, Category, MessageType.Error, null, Resources.NotDecoded);
        }
        #endregion

        #region PasswordNotDeciphered
        public static void PasswordNotDeciphered()
        {
            Tracer.WriteError("Password retrieved from the Credential Wallet was not deciphered");
            Logger.LogMessage(PasswordNotDecipheredID, Category, MessageType.Error, null, Resources.PasswordNotDeciphered);
        }
        #endregion

        #region Data not base64 deciphered
        public static void NotDeciphered()
        {
            Tracer.WriteError("The data retrieved from the Credential Wallet was not deciphered");
            Logger.LogMessage(NotDecipheredID, Category, MessageType.Error, null, Resources.NotDeciphered);
        }
        #endregion

        #region FailedToStorePassword
        public static void FailedToStorePassword()
        {
            Tracer.WriteError("Failed to store password in the Credential Wallet.");
            Logger.LogMessage(FailedToStorePasswordID, Category, MessageType.Error, null, Resources.FailedToStorePassword);
        }
        #endregion

        #region FailedToStoreAuthenticationContext
        public static void FailedToStoreAuthenticationContext()
        {
            Tracer.WriteError("Failed to store the authentication context in the Credential Wallet.");
            Logger.LogMessage(FailedToStoreAuthenticationContextID, Category, MessageType.Error, null, Resources.FailedToStoreAuthenticationContext);
        }
        #endregion

        #region Password Expiry has invalid format
        [Localizable(false)]
        public static void HasPasswordClaimInvalidExpiry(string expires)
        {
            // The value is replaced before tracing, so both the trace line and the localized text
            // show "<unknown>" for missing input. The localiser repeats the check without effect.
            var expiryTime = string.IsNullOrEmpty(expires) ? "<unknown>" : expires;
            Tracer.WriteError("Password expiry: {0} is an invalid DateTime Format.", expiryTime);
            Logger.LogMessage(HasPasswordClaimInvalidExpiryFormatID, Category, MessageType.Error, null, ClaimsSpecializationsLocaliser.HasPasswordClaimInvalidExpiry(expiryTime));
        }
        #endregion

        #region Authentication Context Reference has invalid format
        [Localizable(false)]
        public static void AuthenticationContextReferenceClaimInvalidExpiry(string expires)
        {
            var expiryTime = string.IsNullOrEmpty(expires) ? "<unknown>" : expires;
            Tracer.WriteError("Authentication context reference expiry: {0} is an invalid DateTime Format.", expiryTime);
            Logger.LogMessage(AuthenticationContextReferenceClaimInvalidExpiryFormatID, Category, MessageType.Error, null, ClaimsSpecializationsLocaliser.AuthenticationContextReferenceClaimInvalidExpiry(expiryTime));
        }
        #endregion

        #region Invalid properties of HasPasswordClaim
        public static void HasPasswordClaimInvalidProperties(IDictionary<string, string> properties)
        {
            // Property inspection runs only when error tracing is enabled, while the Logger call
            // at the end runs regardless.
            if (Tracer.TraceError)
            {
                Tracer.WriteError("HasPassword Claim has invalid properties;");

                // Null and empty dictionaries both take the "no properties" branch. Otherwise each
                // required key that is absent gets its own line: for example, a dictionary holding
                // only the key property produces two lines, one for the wallet reference and one
                // for the expiry.
                if (properties != null && properties.Count > 0)
                {
                    if (!properties.ContainsKey(HasPasswordClaim.WalletReferenceProperty))
                    {
                        Tracer.WriteError("\tClaim has no wallet reference property");
                    }

                    if (!properties.ContainsKey(HasPasswordClaim.KeyProperty))
                    {
                        Tracer.WriteError("\tClaim has no decipher key property");
                    }

                    if (!properties.ContainsKey(HasPasswordClaim.ExpiryProperty))
                    {
                        Tracer.WriteError("\tClaim has no expiry property");
                    }
                }
                else
                {
                    Tracer.WriteError("\tClaim has no properties;");
                }
            }

            // Logged with one fixed resource message; the specific missing keys appear only in the
            // trace.
            Logger.LogMessage(HasPasswordClaimInvalidPropertiesID, Category, MessageType.Error, null, Resources.HasPasswordClaimInvalidProperties);
        }
        #endregion

        #region Invalid SID
        [Localizable(false)]
        public static void InvalidSID(string sid, Exception ex)
        {
            var sidIn = string.IsNullOrEmpty(sid) ? "<unknown>" : sid;
            Tracer.WriteError("Security Identifer: {0} is invalid.", sidIn);
            // The full exception text goes to the trace only when an exception is given, and the
            // same exception is passed to Logger.
            if (ex != null)
            {
                Tracer.WriteError(ex.ToString());
            }
            Logger.LogMessage(InvalidSIDFormatID, Category, MessageType.Error, ex, ClaimsSpecializationsLocaliser.InvalidSID(sidIn));
        }
        #endregion
    }
}
