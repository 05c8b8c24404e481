using System;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    /// <summary>
    /// Exception thrown when there is an error creating a destroy
    /// token request.
    /// </summary>
    public class DestroyTokenException : Exception
    {
        /// <summary>
        /// Constructor, with no inner exception.
        /// </summary>
        public DestroyTokenException()
        : base()
        {
        }

        /// <summary>
        /// Constructor, with message and inner exceptions.
        /// </summary>
        public DestroyTokenException(string message, Exception inner)
        : base(message, inner)
        {
        }
    }
}
