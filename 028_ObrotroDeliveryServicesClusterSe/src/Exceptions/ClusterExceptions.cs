/*
 * Declares two serializable exception types with the same three constructors, each forwarding to
 * Exception and adding no fields or behavior of their own.
 */
namespace Obrotro.DeliveryServices.ClusterService.Contract.Exceptions
{
    using System;

    [Serializable]
    public class RemoteHostVersionIncompatible : Exception
    {
        /// <summary>
        /// The parameterless constructor leaves the message to the base class default.
        /// </summary>
        public RemoteHostVersionIncompatible()
        {
        }

        public RemoteHostVersionIncompatible(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying cause available through InnerException.
        /// </summary>
        public RemoteHostVersionIncompatible(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class RemoteHostVersionUnavailable : Exception
    {
        public RemoteHostVersionUnavailable()
        {
        }

        public RemoteHostVersionUnavailable(String message)
            : base(message)
        {
        }

        public RemoteHostVersionUnavailable(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
