/*
 * Maps string keys to trusted issuers and exposes a single decipher certificate for the whole set.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    public interface ITrustedIssuers : IDictionary<string, ITrustedIssuer>
    {
        X509Certificate2 DecipherCertificate { get; }
    }
}
