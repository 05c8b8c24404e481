using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions
{
    /// <summary>
    /// Exception raised when there is a communication error between the DS server and the AG.
    /// </summary>
    public class AGCommunicationException : Exception
    {
        /// <summary>
        /// Keeps the underlying failure as InnerException alongside the caller's message.
        /// </summary>
        public AGCommunicationException(string message, Exception inner) : base(message, inner) { }
    }
}
