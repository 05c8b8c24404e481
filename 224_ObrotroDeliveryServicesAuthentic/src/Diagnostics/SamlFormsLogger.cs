namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Diagnostics
{
    using System;

    using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Properties;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Security.Authentication;

    /// <summary>
    /// SAML Forms logger
    /// </summary>
    [LoggingConstantsClass]
    public class SamlFormsLogger
    {
        /// <summary>
        /// The logging category
        /// </summary>
        [LoggingCategory("Saml Forms Authentication")]
        public static readonly short SamlFormsAuthenticationCategory = 1040;

        /// <summary>
        /// These codes are public mutable statics. Each failure path writes its own code within
        /// category 1040, so the codes must stay distinct.
        /// </summary>
        public static short SuccessfulAuthenticationInformationCode = 1;
        public static short AccountAuthenticationFailureErrorCode = 2;
        public static short AccountFailureErrorCode = 3;
        public static short FailedToExtractAssertionErrorCode = 4;
        public static short FailedToVerifyAssertionErrorCode = 5;
        public static short FailedToVerifyRelayStateErrorCode = 6;

        /// <summary>
        /// Log success message for when authentication succeeds.
        /// </summary>
        /// <param name="samlResult">Saml mapping.</param>
        /// <seealso cref="Forms.SamlForm"/>
        public static void LogAuthenticationSuccess(SamlResult samlResult)
        {
            // The provider identity and the mapped account are both written, so
            // samlResult.Identity must not be null here.
            SamlFormsTracer.Tracer.WriteInformation("Saml Forms Authentication: Saml Identity: {0}, mapped to account: {1} successfully authenticated", samlResult.Identity.Name, samlResult.Name);
            Logger.LogMessage(SuccessfulAuthenticationInformationCode, SamlFormsAuthenticationCategory, MessageType.Information, null, string.Format(Resources.AuthenticationSucceedFormat, samlResult.Identity.Name, samlResult.Name));
        }

        /// <summary>
        /// Log failure when the mapped account fails to authenticate.
        /// </summary>
        /// <param name="account">Mapped account.</param>
        /// <param name="authenticationStatus">Authentication status.</param>
        /// <seealso cref="Forms.SamlForm"/>
        public static void LogAccountAuthenticationFailure(string account, AuthenticationStatus authenticationStatus)
        {
            SamlFormsTracer.Tracer.WriteError("Saml Forms Authentication failed for: {0} with status: {1}", account, authenticationStatus);
            Logger.LogMessage(AccountAuthenticationFailureErrorCode, SamlFormsAuthenticationCategory, MessageType.Error, null, string.Format(Resources.AccountAuthenticationFailed, account, authenticationStatus));
        }

        /// <summary>
        /// Log exception when saml forms authentication throws an exception.
        /// </summary>
        /// <param name="exception">Exception that is thrown.</param>
        /// <seealso cref="Forms.SamlForm"/>
        public static void LogAuthenticationFailure(Exception exception)
        {
            SamlFormsTracer.Tracer.WriteError("Saml Forms Authentication failed with exception: {0}", exception);
            Logger.LogMessage(AccountFailureErrorCode, SamlFormsAuthenticationCategory, MessageType.Error, exception, Resources.AuthenticationFailedWithException);
        }

        /// <summary>
        /// Log failure when we cannot extract the SAML assertion data.
        /// </summary>
        /// <seealso cref="Forms.SamlForm"/>
        public static void LogSamlAssertionExtractionFailed()
        {
            SamlFormsTracer.Tracer.WriteError("Saml Forms Authentication failed due to not being able to extract the assertion");
            Logger.LogMessage(FailedToExtractAssertionErrorCode, SamlFormsAuthenticationCategory, MessageType.Error, null, Resources.FailedToExtractAssertion);
        }

        /// <summary>
        /// Log failure when we cannot verify the SAML assertion data.
        /// </summary>
        /// <param name="assertion">Assertion that failed verification.</param>
        /// <seealso cref="Forms.SamlForm"/>
        public static void LogSamlVerificationFailure(string assertion)
        {
            // The whole assertion string is written to both the trace and the event log.
            SamlFormsTracer.Tracer.WriteError("Saml Forms Authentication failed for assertion: {0}", assertion);
            Logger.LogMessage(FailedToVerifyAssertionErrorCode, SamlFormsAuthenticationCategory, MessageType.Error, null, string.Format(Resources.FailedToVerifyAssertion, assertion));
        }

        /// <summary>
        /// Log failure when we cannot verify the relay state.
        /// </summary>
        /// <param name="exception">Exception thrown for the failure.</param>
        public static void LogRelayStateVerificationFailure(Exception exception)
        {
            // This is the only logger method that SamlForm does not call.
            SamlFormsTracer.Tracer.WriteError("Saml Assertion Consumer Service failed to verify the relay state: {0}", exception);
            Logger.LogMessage(FailedToVerifyRelayStateErrorCode, SamlFormsAuthenticationCategory, MessageType.Error, exception, Resources.FailedToVerifyRelayState);
        }
    }
}
