using System;
using System.Security.Permissions;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    /// <summary>
    /// The ClusterMemberCertificateNotFound exception class.
    /// </summary>
    [Serializable]
    public class ClusterMemberCertificateNotFound : Exception
    {
        /// <summary>
        /// The thumbprint is kept in Exception.Data under this key rather than in a field, so it
        /// travels with the serialized exception.
        /// </summary>
        private const string CertThumbKey = "CertificateThumbprint";

        /// <summary>
        /// Gets or sets the certificate thumbprint.
        /// </summary>
        /// <value>The certificate thumbprint.</value>
        public string CertificateThumbprint
        {
            get
            {
                // Returns null when nothing was stored or the stored entry is not a string.
                var thumbprint = Data[CertThumbKey] as string;
                return thumbprint;
            }
            
            set
            {
                // Data values must be serializable. A string always is, and null is accepted.
                Data[CertThumbKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        public ClusterMemberCertificateNotFound()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ClusterMemberCertificateNotFound(string thumbprint, string message, Exception innerException) : base(message, innerException)
        {
            // The message and inner exception go to the base constructor. The thumbprint is stored
            // after base construction has finished.
            this.CertificateThumbprint = thumbprint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <param name="message">The message.</param>
        public ClusterMemberCertificateNotFound(string thumbprint, string message) : base(message)
        {
            this.CertificateThumbprint = thumbprint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ClusterMemberCertificateNotFound(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMemberCertificateNotFound"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ClusterMemberCertificateNotFound(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
