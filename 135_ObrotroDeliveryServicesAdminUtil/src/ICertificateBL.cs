using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Business Logic providing Certificate Details for Uninstall
    /// </summary>
    public interface ICertificateBL
    {
        /// <summary>
        /// Get a certificate found for the Certificate Prefix
        /// </summary>
        /// <returns>Details of the Certificates for the Site</returns>
        IList<ICertificate> GetCertificates();

        /// <summary>
        /// Create a Certificate
        /// </summary>
        /// <param name="friendlyName">The FriendlyName to associate with the Certificate</param>
        /// <returns>Details of a certificate created</returns>
        ICertificate CreateCertificate(string friendlyName);

        /// <summary>
        /// Get a certificate by thumbprint
        /// </summary>
        /// <param name="thumbprint">The Hash of the Certificate</param>
        /// <returns>Detail of a certificate for the given thumbprint</returns>
        IList<ICertificate> GetCertificate(string thumbprint);

        /// <summary>
        /// Remove a Certificate from the SiteAdmin Certificate Store
        /// </summary>
        /// <param name="certificate">The certificate to remove</param>
        void RemoveCertificate(ICertificate certificate);

        /// <summary>
        /// Adds given Certificate to the local machine
        /// </summary>
        /// <param name="certificate">Certificate to add</param>
        void AddCertificate(ICertificate certificate);
    }
}
