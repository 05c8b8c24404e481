using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Diagnostics
{
    /// <summary>
    /// Defines the RalbeTia Key Exchange Method logging.
    /// </summary>
    [LoggingConstantsClass]
    public class RalbeTiaLogger
    {
        /// <summary>
        /// Gets or sets the RalbeTia Key Exchange Method (KEM) logging category.
        /// </summary>
        [LoggingCategory("Forms Protocol")]
        public static readonly short RalbeTiaCategory = 1150;

        /// <summary>
        /// Gets or sets the untrusted client logging code.
        /// </summary>
        public static readonly short UntrustedClientErrorCode = 1;

        /// <summary>
        /// Gets or sets the wrong server logging code.
        /// </summary>
        public static readonly short WrongServerErrorCode = 2;

        /// <summary>
        /// Gets or sets the no trusted clients warning logging code.
        /// </summary>
        public static readonly short NoTrustedClientsWarningCode = 3;

        /// <summary>
        /// Logs the untrusted client error.
        /// </summary>
        /// <param name="untrustedClient">The untrusted client ID.</param>
        public static void LogUntrustedClientError(string untrustedClient)
        {
            // An empty or null client ID is logged as "<null>" so the message never has a blank
            // slot.
            var clientId = string.IsNullOrEmpty(untrustedClient) ? "<null>" : untrustedClient;

            TraceHelper.Tracer.WriteError("[RalbeTia] Untrusted client: {0} attempted to exchange keys", clientId);
            Logger.LogMessage(UntrustedClientErrorCode, RalbeTiaCategory, MessageType.Error, null, string.Format(Resources.UntrustedClientFormat, clientId));
        }

        /// <summary>
        /// Logs the wrong server error.
        /// </summary>
        /// <param name="incorrectServerId">The incorrect server ID.</param>
        /// <param name="expected">The expected server ID.</param>
        public static void LogWrongServerIdError(string incorrectServerId, string expected)
        {
            // An empty or null server ID is shown as "<null>" for the same reason.
            var serverId = string.IsNullOrEmpty(incorrectServerId) ? "<null>" : incorrectServerId;
            TraceHelper.Tracer.WriteError("[RalbeTia] Client attempted to exchange keys to server: {0}, but expected: {1}", serverId, expected);
            Logger.LogMessage(WrongServerErrorCode, RalbeTiaCategory, MessageType.Error, null, string.Format(Resources.WrongServerFormat, serverId, expected));
        }

        /// <summary>
        /// Logs the no trusted clients warning.
        /// </summary>
        public static void LogNoTrustedClientsWarning()
        {
            // Traced at error level while the logged message type is Warning; with no trusted
            // clients every exchange is refused.
            TraceHelper.Tracer.WriteError("[RalbeTia] There are no trusted clients, key exchange will not be possible");
            Logger.LogMessage(NoTrustedClientsWarningCode, RalbeTiaCategory, MessageType.Warning, null, Resources.NoTrustedClientsWarning);
        }
    }
}
