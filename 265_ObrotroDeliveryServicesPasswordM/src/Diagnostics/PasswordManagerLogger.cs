/*
 * Writes an error-level log entry when a call to the password manager service fails. The entry
 * uses a fixed category and event code, and its message is a resource format string filled with
 * the failing service URL.
 */
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.PasswordManager.SoapClient;
using Obrotro.DeliveryServices.PasswordManager.SoapClient.Properties;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Diagnostics
{
    [LoggingConstantsClass]
    internal static class PasswordManagerLogger
    {
        [LoggingCategory("Password Manager"), SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible", Justification = "Cannot be const, as attribute doesn't take const. Category ID allocated by module.")]
        public static readonly short PasswordManagerCategory = 1007;

        public static readonly short PasswordManagerCommunicationFailedCode = 1;

        internal static void PasswordManagerCommunicationFailed(ServiceCommunicationException sce)
        {
            string logErrorMessage =
                string.Format(Resources.CPMServiceUnknownError, sce.ServiceUrl);

            // The wrapped inner exception is logged rather than the service exception itself, so
            // the entry records the underlying cause beside the URL-based message.
            Logging.Common.Logger.LogMessage(PasswordManagerCommunicationFailedCode, PasswordManagerCategory, MessageType.Error, sce.InnerException,
                                             logErrorMessage);
        }
    }
}
