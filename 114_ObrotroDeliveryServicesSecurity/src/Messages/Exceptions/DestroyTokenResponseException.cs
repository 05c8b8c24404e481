using System;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    /// <summary>
    /// Exception thrown when there is an error in the Destroy Token Response.
    /// </summary>
    public class DestroyTokenResponseException : Exception
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public DestroyTokenResponseException()
        : base()
        {
        }

        /// <summary>
        /// Constructor for exception with message and inner exception.
        /// </summary>
        public DestroyTokenResponseException(string message, Exception inner)
        : base(message, inner)
        {
        }
    }
}
