namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    /// <summary>
    /// Raised when a token request or token names a service other than the one asked to handle it.
    /// </summary>
    public class NotForServiceException : Exception
    {
        public NotForServiceException()
        {
        }

        public NotForServiceException(string message) : base(message)
        {
        }

        public NotForServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
