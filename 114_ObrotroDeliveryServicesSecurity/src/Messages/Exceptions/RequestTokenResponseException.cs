using System;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    /// <summary>
    /// Exception thrown when there is an error in the Request Token Response.
    /// </summary>
    public class RequestTokenResponseException : Exception
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public RequestTokenResponseException()
        : base()
        {
        }

        /// <summary>
        /// Constructor for exception with message and inner exception.
        /// </summary>
        public RequestTokenResponseException(string message, Exception inner)
        : base(message, inner)
        {
        }
    }
}
