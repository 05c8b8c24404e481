/*
 * Exception type adding nothing to Exception. It has only the parameterless, message, and
 * message-with-inner-exception constructors, which pass straight through.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    public class ReplicationFileInvalidLocation : Exception
    {
        public ReplicationFileInvalidLocation()
        {
        }

        public ReplicationFileInvalidLocation(string message)
            : base(message)
        {
        }

        public ReplicationFileInvalidLocation(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
