using System;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    /// <summary>
    /// Class for exceptions that occur creating a refresh token request.
    /// </summary>
    public class RefreshTokenException : Exception
    {
        /// <summary>
        /// Constructor...
        /// </summary>
        public RefreshTokenException()
        : base()
        {
        }

        /// <summary>
        /// Constructor...
        /// </summary>
        public RefreshTokenException(string message, Exception inner)
        : base(message, inner)
        {
        }
    }
}
