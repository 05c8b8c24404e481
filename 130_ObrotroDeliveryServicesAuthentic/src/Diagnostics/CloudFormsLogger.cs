/*
 * Pairs every cloud forms authentication event with two outputs. One is a trace line through
 * CloudFormsTracer, worded in English in code. The other is a logged message built from a
 * localized resource string, with a numeric code under one shared category. Each helper is static
 * and independent, so callers such as the conversation factory call the one matching their event
 * and need no setup. The MessageType each method passes, not the suffix of the constant's name,
 * decides the severity that is actually logged. Some helpers replace missing values with
 * placeholder text before formatting.
 */
using System;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Properties;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics
{
    /// <summary>
    /// The attribute marks this class as the holder of the logging constants below.
    /// </summary>
    [LoggingConstantsClass]
    public class CloudFormsLogger
    {
        /// <summary>
        /// Every message in this class is logged under this single category value, 1041.
        /// </summary>
        [LoggingCategory("Cloud Forms Authentication")]
        public const short CloudFormsAuthenticationCategory = 1041;
        /// <summary>
        /// Event codes 1 through 19 are distinct within the category. A new event should take the
        /// next unused number so existing log entries keep their meaning.
        /// </summary>
        public const short UnknownAuthenticationMethodErrorCode = 1;
        public const short SuccessfulSecondFactorInformationCode = 2;
        public const short SecondFactorFailureErrorCode = 3;
        public const short FailedToIssueSecondFactorChallengeErrorCode = 4;
        public const short UserHasNoPhoneRegisteredErrorCode = 5;
        public const short UserAccountVerifiedInformationCode = 6;
        public const short UserAccountFailedVerificationInformationCode = 7;
        public const short FailedToVerifyRelayStateErrorCode = 8;
        public const short SuccessfulSamlAuthenticationInformationCode = 9;
        public const short SamlAccountAuthenticationFailureErrorCode = 10;
        public const short SamlAccountFailureErrorCode = 11;
        public const short FailedToExtractSamlAssertionErrorCode = 12;
        public const short FailedToVerifySamlAssertionErrorCode = 13;
        public const short AthenaOidcDiscoveryErrorCode = 14;
        public const short AthenaOidcTokenEndpointNotSupportClientCredentialsErrorCode = 15;
        public const short AthenaOidcUserInfoEndpointNotSupportedErrorCode = 16;
        public const short SuccessfulAthenaOidcAuthenticationInformationCode = 17;
        public const short FailedToExtractAthenaUserErrorCode = 18;
        public const short AthenaAccountVerificationFailedErrorCode = 19;

        #region Public LogMessage abstraction methods

        /// <summary>
        /// Called by the conversation factory just before it throws for an unrecognised method.
        /// Both outputs are written at information level.
        /// </summary>
        public static void LogUnknownAuthenticationMethod(string authenticationMethod)
        {
            CloudFormsTracer.Tracer.WriteInformation("Cloud Forms Authentication: Unknown configured authentication method: {0}", authenticationMethod);

            Logger.LogMessage(UnknownAuthenticationMethodErrorCode, CloudFormsAuthenticationCategory, MessageType.Information, 
                null, string.Format(Resources.UnknownAuthenticationMethodFormat, authenticationMethod));
        }

        /// <summary>
        /// The account text goes into both the trace line and the resource-formatted message.
        /// </summary>
        public static void LogSecondFactorSuccess(string account)
        {
            CloudFormsTracer.Tracer.WriteInformation("Cloud Forms Authentication: Cloud Forms Authentication second factor verification succeeded for: {0}", account);

            Logger.LogMessage(SuccessfulSecondFactorInformationCode, CloudFormsAuthenticationCategory, MessageType.Information,
                null, string.Format(Resources.SecondFactorVerificationSucceededFormat, account));
        }

        /// <summary>
        /// Traced and logged as an error, with no exception attached.
        /// </summary>
        public static void LogSecondFactorFailure(string account)
        {
            CloudFormsTracer.Tracer.WriteError("Cloud Forms Authentication second factor verification failed for: {0}", account);

            Logger.LogMessage(SecondFactorFailureErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, 
                null, string.Format(Resources.SecondFactorVerificationFailedFormat, account));
        }

        /// <summary>
        /// Same pattern as the failure above, with the resource text for a challenge that could not
        /// be issued.
        /// </summary>
        public static void LogSecondFactorChallengeNotIssuedFailure(string account)
        {
            CloudFormsTracer.Tracer.WriteError("It was not possible to issue the second factor challenge for: {0}", account);

            Logger.LogMessage(FailedToIssueSecondFactorChallengeErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, 
                null, string.Format(Resources.NotPossibleToIssueSecondFactorChallengeFormat, account));
        }

        /// <summary>
        /// The trace text tells the user to contact an administrator. The logged text comes from
        /// the resource format instead.
        /// </summary>
        public static void LogUserHasNoPhoneNumber(string account)
        {
            CloudFormsTracer.Tracer.WriteError("There is no phone number registered for: {0}. Please contact your administrator.", account);

            Logger.LogMessage(UserHasNoPhoneRegisteredErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, 
                null, string.Format(Resources.NoPhoneNumberRegisteredFormat, account));
        }

        public static void LogAccountVerified(string account)
        {
            CloudFormsTracer.Tracer.WriteInformation("The account for: {0} was successfully verified.", account);

            Logger.LogMessage(UserAccountVerifiedInformationCode, CloudFormsAuthenticationCategory, MessageType.Information, 
                null, string.Format(Resources.UserAccountVerifiedFormat, account));
        }

        /// <summary>
        /// The exception is traced only when information tracing is enabled and an exception was
        /// supplied. It is passed to the logger either way, where it may be null. The whole event
        /// is logged at information level.
        /// </summary>
        public static void LogAccountFailedVerification(string account, Exception ex)
        {
            CloudFormsTracer.Tracer.WriteInformation("The account for: {0} failed verification.", account);
            if (CloudFormsTracer.Tracer.TraceInfo && ex != null)
            {
                CloudFormsTracer.Tracer.WriteInformation("The exception associated with the account verification failure was: {0}", ex);
            }

            Logger.LogMessage(UserAccountFailedVerificationInformationCode, CloudFormsAuthenticationCategory, MessageType.Information, ex,
                string.Format(Resources.UserAccountFailedVerificationFormat, account));
        }

        /// <summary>
        /// The exception appears in the trace text and is also attached to the logged message. The
        /// logged text itself has no placeholders.
        /// </summary>
        public static void LogSamlRelayStateVerificationFailure(Exception exception)
        {
            CloudFormsTracer.Tracer.WriteError("Saml Assertion Consumer Service failed to verify the relay state: {0}", exception);

            Logger.LogMessage(FailedToVerifyRelayStateErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, exception, Resources.SamlFailedToVerifyRelayState);
        }

        /// <summary>
        /// Tolerates a null result, a null identity and blank names by substituting "&lt;not
        /// set&gt;". For example, a result with identity name "alice" and a blank Name logs "alice"
        /// mapped to "&lt;not set&gt;".
        /// </summary>
        public static void LogSamlAuthenticationSuccess(SamlResult samlResult)
        {
            var samlIdentity = samlResult != null && samlResult.Identity != null && !string.IsNullOrWhiteSpace(samlResult.Identity.Name)
                ? samlResult.Identity.Name
                : "<not set>";
            var userName = samlResult != null && !string.IsNullOrWhiteSpace(samlResult.Name)
                ? samlResult.Name
                : "<not set>";
            CloudFormsTracer.Tracer.WriteInformation("Saml Forms Authentication: Saml Identity: {0}, mapped to account: {1} successfully authenticated", samlIdentity, userName);

            Logger.LogMessage(SuccessfulSamlAuthenticationInformationCode, CloudFormsAuthenticationCategory, MessageType.Information, 
                null, string.Format(Resources.SamlAuthenticationSucceedFormat, samlIdentity, userName));
        }

        /// <summary>
        /// Walks result, AuthenticationResult, UserInfo and UserIdentity, stopping at the first
        /// null or blank value. Any gap yields "&lt;not set&gt;".
        /// </summary>
        public static void LogAthenaOidcAuthenticationSuccess(AthenaOidc.AthenaOidcResult oidcResult)
        {
            var oidcIdentity = oidcResult != null && oidcResult.AuthenticationResult != null && oidcResult.AuthenticationResult.UserInfo != null
                               && !string.IsNullOrWhiteSpace(oidcResult.AuthenticationResult.UserInfo.UserIdentity)
                ? oidcResult.AuthenticationResult.UserInfo.UserIdentity
                : "<not set>";
            CloudFormsTracer.Tracer.WriteInformation("Athena OpenID Connect Forms Authentication: Identity: {0}, successfully authenticated", oidcIdentity);

            Logger.LogMessage(SuccessfulAthenaOidcAuthenticationInformationCode, CloudFormsAuthenticationCategory, MessageType.Information,
                null, string.Format(Resources.AthenaOidcAuthenticationSucceedFormat, oidcIdentity));
        }

        /// <summary>
        /// The status enum is formatted into both texts by its default string form. The account is
        /// used as given, so null formats as empty.
        /// </summary>
        public static void LogSamlAccountVerificationFailure(string account, AuthenticationStatus authenticationStatus)
        {
            CloudFormsTracer.Tracer.WriteError("Saml Forms Authentication failed for: {0} with status: {1}", account, authenticationStatus);

            Logger.LogMessage(SamlAccountAuthenticationFailureErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, 
                null, string.Format(Resources.SamlAccountAuthenticationFailed, account, authenticationStatus));
        }

        /// <summary>
        /// Logs under the SamlAccountFailureErrorCode value with the exception attached. The
        /// resource text carries no arguments.
        /// </summary>
        public static void LogWebViewAuthenticationFailure(Exception exception)
        {
            CloudFormsTracer.Tracer.WriteError("A Web View Forms Authentication failed with exception: {0}", exception);

            Logger.LogMessage(SamlAccountFailureErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, exception, Resources.WebViewFailedWithException);
        }

        /// <summary>
        /// Takes no arguments because nothing was extracted to report.
        /// </summary>
        public static void LogSamlAssertionExtractionFailed()
        {
            CloudFormsTracer.Tracer.WriteError("Saml Forms Authentication failed due to not being able to extract the assertion");

            Logger.LogMessage(FailedToExtractSamlAssertionErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, null, Resources.SamlFailedToExtractAssertion);
        }

        /// <summary>
        /// The full assertion text is written into both the trace and the logged message.
        /// </summary>
        public static void LogSamlVerificationFailure(string assertion)
        {
            CloudFormsTracer.Tracer.WriteError("Saml Forms Authentication failed for assertion: {0}", assertion);

            Logger.LogMessage(FailedToVerifySamlAssertionErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, 
                null, string.Format(Resources.SamlFailedToVerifyAssertion, assertion));
        }

        /// <summary>
        /// The exception is included in the trace text and attached to the log entry.
        /// </summary>
        public static void LogOidcDiscoveryException(Exception ex)
        {
            CloudFormsTracer.Tracer.WriteError("An error occurred accessing the OpenID Connect Discovery document: {0}", ex);

            Logger.LogMessage(AthenaOidcDiscoveryErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, ex, Resources.AthenaOidcDiscoveryException);
        }

        /// <summary>
        /// No arguments or exception; the logged text comes only from the resource.
        /// </summary>
        public static void LogOidcTokenNotSupportRequiredClientCredentials()
        {
            CloudFormsTracer.Tracer.WriteError("The OpenID Connect Token endpoint doesn't support the required client credential type.");

            Logger.LogMessage(AthenaOidcDiscoveryErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, null, Resources.OpenIdConnectTokenEndpointDoesNotSupportRequiredClientCredentials);
        }

        /// <summary>
        /// Like the method above, the logged text comes only from the resource.
        /// </summary>
        public static void LogOidcUserInfoEndpointNotSupported()
        {
            CloudFormsTracer.Tracer.WriteError("The OpenID Connect User Info endpoint is not supported");

            Logger.LogMessage(AthenaOidcDiscoveryErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, null, Resources.OpenIdConnectUserInfoEndpointNotSupported);
        }

        /// <summary>
        /// Records that no account could be extracted, so there is no account value to include.
        /// </summary>
        public static void LogAthenaAccountResolutionFailed()
        {
            CloudFormsTracer.Tracer.WriteError("Athena Forms Authentication failed to extract the account to verify");

            Logger.LogMessage(FailedToExtractAthenaUserErrorCode, CloudFormsAuthenticationCategory, MessageType.Error, null, Resources.AthenaOidcFailedToExtractAccount);
        }

        public static void LogAthenaAccountVerificationFailure(string account, AuthenticationStatus authenticationStatus)
        {
            // A null account becomes "<unknown>" before both outputs. An empty string is kept as
            // it is.
            account = account ?? "<unknown>";
            CloudFormsTracer.Tracer.WriteError("Athena OpenID Connect Forms Authentication failed for: {0} with status: {1}", account, authenticationStatus);

            Logger.LogMessage(AthenaAccountVerificationFailedErrorCode, CloudFormsAuthenticationCategory, MessageType.Error,
                null, string.Format(Resources.AthenaOidcAccountVerificationFailedFormat, account, authenticationStatus));
        }


        #endregion
    }
}
