// Stands in for the undelivered shared logging assembly: the logger contract of the
// Obrotro.DeliveryServices.Logging.Interfaces namespace, which the logging part (051) implements
// and the hosts register.
namespace Obrotro.DeliveryServices.Logging.Interfaces
{
    using System;
    using Obrotro.DeliveryServices.Logging.Common;

    public interface ILogger
    {
        void LogMessage(ushort eventId, ushort categoryId, MessageType severity, Exception ex, string localisedMessage);
    }
}
