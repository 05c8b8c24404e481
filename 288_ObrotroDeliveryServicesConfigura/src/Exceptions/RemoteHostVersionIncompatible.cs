/*
 * Exception type with no state of its own. Its three constructors forward nothing, a message, or a
 * message and an inner exception to the base Exception.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    [Serializable]
    public class RemoteHostVersionIncompatible : Exception
    {
        public RemoteHostVersionIncompatible()
        {
        }

        public RemoteHostVersionIncompatible(string message)
            : base(message)
        {
        }

        public RemoteHostVersionIncompatible(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
