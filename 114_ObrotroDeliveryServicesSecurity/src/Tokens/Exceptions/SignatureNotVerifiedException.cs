namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    /// <summary>
    /// Raised when a token's signature does not verify against its issuer's certificate.
    /// </summary>
    public class SignatureNotVerifiedException : Exception
    {
        public SignatureNotVerifiedException()
        {
        }

        public SignatureNotVerifiedException(string message) : base(message)
        {
        }

        public SignatureNotVerifiedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
