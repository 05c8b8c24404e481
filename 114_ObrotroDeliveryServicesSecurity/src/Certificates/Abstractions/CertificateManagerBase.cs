using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
using Trace = Obrotro.DeliveryServices.Security.Diagnostics.Trace;

namespace Obrotro.DeliveryServices.Security.Certificates.Abstractions
{
    /// <summary>
    /// Default implementation of the certificate manager.
    /// </summary>
    public class CertificateManagerBase : Dictionary<string, X509Certificate2>, ICertificateManager
    {
        /// <summary>
        /// Gets or sets the cryptographic settings.
        /// </summary>
        public ICryptographicSettings CryptographicSettings
        {
            // The manager is itself a dictionary of certificates keyed by string, and the settings
            // are only carried along with it, not used by it.
            get; set;
        }
    }
}
