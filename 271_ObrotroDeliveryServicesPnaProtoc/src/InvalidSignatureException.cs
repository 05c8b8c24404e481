using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Signature.Exceptions
{
    /// <summary>
    /// Thrown when signed data fails verification or its signature has expired.
    /// </summary>
    [Serializable]
    public class InvalidSignatureException : Exception
    {
        public InvalidSignatureException(string message)
            : base(message)
        {
        }
    }
}
