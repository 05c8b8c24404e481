namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    /// <summary>
    /// Raised when a token has passed its expiry time.
    /// </summary>
    public class ExpiredException : Exception
    {
        public ExpiredException()
        {
        }

        public ExpiredException(string message) : base(message)
        {
        }

        public ExpiredException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
