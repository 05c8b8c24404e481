using System;
using System.Linq;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant
{
    /// <summary>
    /// A certificate owned by a tenant, named by its thumbprint.
    /// </summary>
    [Serializable]
    public class FrameworkTenantCertificate
    {
        public FrameworkTenantCertificate()
        {
        }

        /// <summary>
        /// A copy of <paramref name="certificate"/>, sharing no object with it.
        /// </summary>
        public FrameworkTenantCertificate(FrameworkTenantCertificate certificate)
        {
            Thumbprint = certificate.Thumbprint;
        }

        [XmlAttribute("thumbprint")]
        public string Thumbprint { get; set; }

        /// <summary>
        /// A thumbprint is the SHA-1 hash of the certificate: 40 hexadecimal digits, upper case.
        /// </summary>
        public static bool IsWellFormedCertificateThumbprint(string thumbprint)
        {
            return thumbprint != null && thumbprint.Length == 40 &&
                   thumbprint.All(c => (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F'));
        }

        /// <summary>
        /// Throws unless the stored certificate has a well-formed thumbprint.
        /// </summary>
        public static void ValidateTenantCertificate(FrameworkTenantCertificate certificate)
        {
            if (certificate == null || !IsWellFormedCertificateThumbprint(certificate.Thumbprint))
            {
                throw new ArgumentOutOfRangeException("FrameworkTenantCertificate.Thumbprint");
            }
        }
    }
}
