namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    /// <summary>
    /// Raised when a token comes from an issuer that the token service does not trust.
    /// </summary>
    public class IssuerNotTrustedException : Exception
    {
        public IssuerNotTrustedException()
        {
        }

        public IssuerNotTrustedException(string message) : base(message)
        {
        }

        public IssuerNotTrustedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
