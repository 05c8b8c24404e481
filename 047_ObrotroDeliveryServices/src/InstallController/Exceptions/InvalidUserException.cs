// The deployment exception CertificateUtils throws when a certificate action runs under the wrong account.
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions
{
    [Serializable]
    public class InvalidUserException : Exception
    {
        protected InvalidUserException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public InvalidUserException() { }

        public InvalidUserException(string message) : base(message) { }

        public InvalidUserException(string message, Exception innerException) : base(message, innerException) { }
    }
}
