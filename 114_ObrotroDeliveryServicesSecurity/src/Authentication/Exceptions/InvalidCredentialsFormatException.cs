using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Authentication.Exceptions
{
    /// <summary>
    /// An exception that is raised when the credentials given are not in a valid format, such as a
    /// user principal name without a suffix.
    /// </summary>
    [Serializable]
    public class InvalidCredentialsFormatException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCredentialsFormatException"/> class.
        /// </summary>
        public InvalidCredentialsFormatException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCredentialsFormatException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public InvalidCredentialsFormatException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidCredentialsFormatException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected InvalidCredentialsFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
