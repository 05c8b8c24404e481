/*
 * Records each authentication outcome twice: once as a trace line through the shared tracer in
 * StoreAuthenticatorTracer, and once as a log entry through Logger whose text comes from a
 * formatted resource string. Every entry uses category 1049 and an event code, 1 for success and 2
 * for failure, so the two outcomes can be told apart in the log.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.Diagnostics
{
    [LoggingConstantsClass]
    public class StoreAuthenticatorLogger
    {
        /// <summary>
        /// The attribute gives category 1049 its display name. Both logging methods below pass this
        /// number as the category of their entries.
        /// </summary>
        [LoggingCategory("Cloud Store Authenticator")]
        public const short StoreAuthenticatorCategory = 1049;
        public const short AuthenticationSucceededInformationCode = 1;
        public const short AuthenticationFailedErrorCode = 2;

        public static void LogSuccessfulAuthentication(string userIdentity)
        {
            StoreAuthenticatorTracer.Tracer.WriteInformation(
                "[StoreAuthenticator] {0} was successfully authenticated.", userIdentity);
            Logger.LogMessage(AuthenticationSucceededInformationCode, StoreAuthenticatorCategory,
                MessageType.Error, null,
                string.Format(CloudStoreAuthenticator.Properties.Resources.UserAuthenticatedSuccessfully, userIdentity));
        }

        public static void LogAuthenticationFailed(string identity, AuthenticationStatus status, System.Exception ex)
        {
            StoreAuthenticatorTracer.Tracer.WriteError(
                "[StoreAuthenticator] Authentication failed for: {0}, status: {1}", identity, status);
            // The exception is traced only when the tracer reports that error tracing is on. The
            // log entry below receives the exception either way.
            if (StoreAuthenticatorTracer.Tracer.TraceError)
            {
                if (ex != null)
                {
                    StoreAuthenticatorTracer.Tracer.WriteError(
                        "[StoreAuthenticator] The exception associated with authentication failure: {0}",
                        ex);
                }
            }
            
            // The exception, which may be null, goes into the log entry. The message is the
            // resource text formatted with the identity as argument 0 and the status as argument
            // 1.
            Logger.LogMessage(AuthenticationFailedErrorCode, StoreAuthenticatorCategory, MessageType.Error, ex,
                string.Format(CloudStoreAuthenticator.Properties.Resources.UserAuthenticationFailed, identity, status));
        }
    }
}
