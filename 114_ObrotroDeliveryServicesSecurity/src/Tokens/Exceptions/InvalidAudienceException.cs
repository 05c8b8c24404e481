namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    /// <summary>
    /// Raised when a service URL is not one of a token service's allowed audiences.
    /// </summary>
    public class InvalidAudienceException : Exception
    {
        public InvalidAudienceException()
        {
        }

        public InvalidAudienceException(string message) : base(message)
        {
        }

        public InvalidAudienceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
