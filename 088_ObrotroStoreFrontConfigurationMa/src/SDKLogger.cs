// The PowerShell SDK's logger: writes a cmdlet's exceptions, under its module's source name,
// through the suite's common logger (Obrotro.DeliveryServices.Logging.Common).
namespace Obrotro.StoreFront.ConfigurationManager
{
    using System;

    using Obrotro.DeliveryServices.Logging.Common;

    public class SDKLogger
    {
        private readonly string source;

        public SDKLogger(string source)
        {
            this.source = source;
        }

        public void LogException(Exception ex, short eventId, short categoryId, string message, bool isWarning)
        {
            Logger.LogMessage(eventId, categoryId, isWarning ? MessageType.Warning : MessageType.Error, ex, $"{this.source}: {message}");
        }
    }
}
