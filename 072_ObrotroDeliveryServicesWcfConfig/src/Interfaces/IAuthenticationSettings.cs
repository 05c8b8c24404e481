/*
 * Read-only view of authentication settings: the mode, a server certificate and a list of
 * certificate thumbprints.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    public interface IAuthenticationSettings
    {
        AuthenticationMode Mode { get; }

        X509Certificate2 ServerCertificate { get; }

        IList<string> CertificateThumbprints { get; }
    }
}
