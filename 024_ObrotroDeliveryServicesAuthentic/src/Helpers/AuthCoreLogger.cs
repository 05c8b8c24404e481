/*
 * Each method reports one authentication-service failure twice: as an error on the shared
 * AuthTracer tracer, and as an event log entry through Logger with its own code, category 1001 and
 * a localized resource message. The controllers call these before answering 500 or 403 or before
 * rethrowing, so the code shows which operation failed.
 */
using Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Services.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;

namespace Obrotro.DeliveryServices.Authentication.Services.Helpers
{
    /// <summary>
    /// Has the logger functions which logs app and system event logging.
    /// </summary>
    [LoggingConstantsClass]
    public static class AuthCoreLogger
    {
        /// <summary>
        /// Category under which every entry here is logged; the attribute attaches the category's
        /// name.
        /// </summary>
        [LoggingCategory("Obrotro Authentication Service")]
        public static readonly short AuthenticationCoreCategory = 1001;
        private static readonly Tracer tracer = AuthTracer.Tracer;
        /// <summary>
        /// Event codes within that category, one per method; changing a value changes the code
        /// recorded on logged entries.
        /// </summary>
        private const short TokenForServiceFailedCode               = 1;
        private const short TokenRefreshFailedCode                  = 2;
        private const short TokenDestroyFailedCode                  = 3;
        private const short RequestTokenChoicesFailedCode           = 4;
        private const short RelyingPartyNotFoundCode                = 5;
        private const short NoDeployedAndEnabledAuthenticationMethodsCode   = 6;

        /// <summary>
        /// The tracer gets the exception inline in its text, while Logger receives it as a separate
        /// argument next to the resource message.
        /// </summary>
        public static void TokenForServiceFailed(System.Exception ex)
        {
            tracer.WriteError("Token-For-Service failed: {0}", ex);
            Logger.LogMessage(TokenForServiceFailedCode, AuthenticationCoreCategory, MessageType.Error, ex, Properties.Resources.TokenForServiceFailed);
        }

        public static void TokenRefreshFailed(System.Exception ex)
        {
            tracer.WriteError("Token Refresh failed: {0}", ex);
            Logger.LogMessage(TokenRefreshFailedCode, AuthenticationCoreCategory, MessageType.Error, ex, Properties.Resources.TokenRefreshFailed);
        }

        public static void TokenDestroyFailed(System.Exception ex)
        {
            tracer.WriteError("Token Destroy failed: {0}", ex);
            Logger.LogMessage(TokenDestroyFailedCode, AuthenticationCoreCategory, MessageType.Error, ex, Properties.Resources.TokenDestroyFailed);
        }

        /// <summary>
        /// Accepts a null exception, which is logged with no exception attached.
        /// </summary>
        public static void RequestTokenChoicesFailed(System.Exception ex)
        {
            tracer.WriteError("Request Choices failed: {0}", ex);
            if (ex == null)
                Logger.LogMessage(RequestTokenChoicesFailedCode, AuthenticationCoreCategory, MessageType.Error, null, Properties.Resources.RequestTokenChoicesFailed);
            else
                Logger.LogMessage(RequestTokenChoicesFailedCode, AuthenticationCoreCategory, MessageType.Error, ex, Properties.Resources.RequestTokenChoicesFailed);
        }

        /// <summary>
        /// Logged as a warning, not an error, with the exception's string form inserted into the
        /// resource format.
        /// </summary>
        public static void RelyingPartyNotFound(RelyingPartyNotFoundException rpEx)
        {
            tracer.WriteError("A Relying Party not found: {0}", rpEx);
            Logger.LogMessage(RelyingPartyNotFoundCode, AuthenticationCoreCategory, MessageType.Warning, rpEx,
                string.Format(Properties.Resources.RelyingPartyNotFoundFormat,rpEx));
        }

        /// <summary>
        /// Takes no exception and logs a warning with the resource message alone.
        /// </summary>
        public static void NoDeployedAndEnabledAuthenticationMethods()
        {
            tracer.WriteError("There are no authentication methods deployed and enabled");
            Logger.LogMessage(NoDeployedAndEnabledAuthenticationMethodsCode, AuthenticationCoreCategory, MessageType.Warning, null,
                Properties.Resources.NoDeployedAndEnabledAuthenticationMethods);
        }
    }
}
