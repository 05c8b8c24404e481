// Stands in for the undelivered shared logging assembly: the form of Logger.LogMessage without an
// exception, which 059's ResourcesLogger calls.
namespace Obrotro.DeliveryServices.Logging.Common
{
    public static partial class Logger
    {
        public static void LogMessage(short eventId, short categoryId, MessageType severity, string message)
        {
            LogMessage(eventId, categoryId, severity, null, message);
        }
    }
}
