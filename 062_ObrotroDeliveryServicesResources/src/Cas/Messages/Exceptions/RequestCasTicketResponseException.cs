using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas.Messages.Exceptions
{
    /// <summary>
    /// Represents an error processing a CAS ticket response message
    /// </summary>
    public class RequestCasTicketResponseException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RequestCasTicketResponseException()
        {
        }

        /// <summary>
        /// Message with inner exception constructor
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="inner">An inner exception</param>
        public RequestCasTicketResponseException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
