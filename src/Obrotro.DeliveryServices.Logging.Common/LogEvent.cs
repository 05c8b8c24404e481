// Stands in for the undelivered shared logging assembly: one logged event as the logger hands it
// to its consumers.
namespace Obrotro.DeliveryServices.Logging.Interfaces
{
    using System;
    using Obrotro.DeliveryServices.Logging.Common;

    public class LogEvent : EventArgs
    {
        public LogEvent(string message, MessageType type, ushort category, ushort id)
        {
            Message = message;
            Type = type;
            Category = category;
            Id = id;
        }

        public string Message { get; }

        public MessageType Type { get; }

        public ushort Category { get; }

        public ushort Id { get; }
    }
}
