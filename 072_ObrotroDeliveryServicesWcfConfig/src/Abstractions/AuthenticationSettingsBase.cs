/*
 * Mutable implementation of IAuthenticationSettings holding an authentication mode, a server
 * certificate and a list of certificate thumbprints; Mode starts as none, the enum's zero value.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    public class AuthenticationSettingsBase : IAuthenticationSettings
    {
        public AuthenticationMode Mode { get; set; }

        public X509Certificate2 ServerCertificate { get; set; }

        public IList<string> CertificateThumbprints { get; set; }
    }
}
