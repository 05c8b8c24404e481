using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    [Serializable]
    public class CertificateOwnershipException : Exception
    {
        protected CertificateOwnershipException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public CertificateOwnershipException() { }

        public CertificateOwnershipException(string message) : base(message) { }

        public CertificateOwnershipException(string message, Exception innerException) : base(message, innerException) { }
    }
}
