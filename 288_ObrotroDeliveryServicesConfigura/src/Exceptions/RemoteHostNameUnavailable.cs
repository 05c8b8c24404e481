/*
 * Exception type that adds no data of its own. It offers only the parameterless, message, and
 * message-with-inner-exception constructors, each passed straight to Exception.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    [Serializable]
    public class RemoteHostNameUnavailable : Exception
    {
        public RemoteHostNameUnavailable()
        {
        }

        public RemoteHostNameUnavailable(string message)
            : base(message)
        {
        }

        public RemoteHostNameUnavailable(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
