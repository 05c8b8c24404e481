namespace Obrotro.DeliveryServices.Security.Tokens.Exceptions
{
    using System;

    /// <summary>
    /// Raised when a token service has no relying party with the requested id.
    /// </summary>
    public class RelyingPartyNotFoundException : Exception
    {
        public RelyingPartyNotFoundException()
        {
        }

        public RelyingPartyNotFoundException(string message) : base(message)
        {
        }

        public RelyingPartyNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
