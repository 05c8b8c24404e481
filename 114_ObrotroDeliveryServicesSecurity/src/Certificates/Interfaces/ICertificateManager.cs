/*
 * Exposes certificates as a dictionary keyed by string, together with the cryptographic settings
 * that go with them.
 */
namespace Obrotro.DeliveryServices.Security.Certificates.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
    using Security.Cryptography.Configuration.Interfaces;

    public interface ICertificateManager : IDictionary<string, X509Certificate2>
    {
        ICryptographicSettings CryptographicSettings { get; }
    }
}
