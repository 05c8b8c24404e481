using System;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    /// <summary>
    /// Class for exceptions that occur creating a ticket request.
    /// </summary>
    public class RequestTokenException : Exception
    {
        /// <summary>
        /// Constructor...
        /// </summary>
        public RequestTokenException()
        : base()
        {
        }

        /// <summary>
        /// Constructor...
        /// </summary>
        public RequestTokenException(string message, Exception inner)
        : base(message, inner)
        {
        }
    }
}
