/*
 * Writes this module's error events through the shared Logger, under event category 2501 (marked
 * with a LoggingCategory attribute) and per-event ids.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect
{
    /// <summary>
    /// Logger for the Pna Redirect protocol
    /// </summary>
    [LoggingConstantsClass]
    public static class PnaRedirectionLogger
    {
        [LoggingCategory("Pna Redirect")]
        private const short PnaRedirectCategory = 2501;

        private const short missingConfigUrlValue = 1;

        public static void MissingConfigUrlValue()
        {
            string fullMessage = PnaRedirectLocaliser.GetMissingConfigUrlMessage();
            // Logs event id 1 as an Error in category 2501, with the text taken from the localised
            // resources.
            Logger.LogMessage(missingConfigUrlValue, PnaRedirectCategory, MessageType.Error, null, fullMessage);
        }
    }
}
