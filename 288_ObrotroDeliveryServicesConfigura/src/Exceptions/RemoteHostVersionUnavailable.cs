/*
 * Exception type with no fields or properties of its own. It has only the standard constructors,
 * each of which hands its arguments to Exception.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    [Serializable]
    public class RemoteHostVersionUnavailable : Exception
    {
        public RemoteHostVersionUnavailable()
        {
        }

        public RemoteHostVersionUnavailable(string message)
            : base(message)
        {
        }

        public RemoteHostVersionUnavailable(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
