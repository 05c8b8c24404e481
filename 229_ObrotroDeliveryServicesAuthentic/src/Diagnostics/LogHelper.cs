using Obrotro.DeliveryServices.Authentication.IntegratedWindows;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Diagnostics
{
    /// <summary>
    /// This class serves as an entry point for logging authentication messages. There is a log category and a set of log messages defined in this class.
    /// </summary>
    [LoggingConstantsClass]
    public class LogHelper
    {
        /// <summary>
        /// Integrated Windows Authentication log category
        /// </summary>
        [LoggingCategory("Integrated Windows Authentication")]
        public static readonly short IntegratedWindowsAuthenticationCategory = 1010;

        /// <summary>
        /// Integrated Windows Authentication successful log code
        /// </summary>
        public static short SuccessfulAuthenticationInformationCode = 1;

        /// <summary>
        /// Logs a successful Integrated Windows authentication
        /// </summary>
        /// <param name="user">The user who authenticated.</param>
        public static void LogAuthenticationSuccess(string user)
        {
            // The trace line uses a fixed English format, while the logged message uses the
            // localized resource format. Editing one does not change the other.
            TraceHelper.Tracer.WriteInformation("Integrated Windows Authentication: user: {0} successfully authenticated", user);
            // Consumers identify this entry by category 1010 with code 1, so keep the pair stable.
            // The user name is inserted as the resource format's {0}.
            Logger.LogMessage(LogHelper.SuccessfulAuthenticationInformationCode, LogHelper.IntegratedWindowsAuthenticationCategory,
                MessageType.Info, null, string.Format(Resources.AuthenticationSucceedFormat, user));
        }


    }
}
