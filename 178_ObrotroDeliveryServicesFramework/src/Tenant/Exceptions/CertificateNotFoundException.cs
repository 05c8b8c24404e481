/*
 * Thrown by AddDSTenantCertificateOwnership when the store returns no certificate for the
 * requested thumbprint. Every constructor passes straight through to Exception.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when the certificate is not found
    /// </summary>
    [global::System.Serializable]
    public class CertificateNotFoundException : Exception
    {
        /// <summary>
        /// This serialization constructor lets the [Serializable] exception be rebuilt from
        /// SerializationInfo.
        /// </summary>
        protected CertificateNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public CertificateNotFoundException() { }
        public CertificateNotFoundException(string message) : base(message) { }
        public CertificateNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
