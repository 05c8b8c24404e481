/*
 * Resolved relying party: id, certificates for enciphering and signing, an XML signature algorithm
 * and an impersonation level. Its default and maximum token lifetimes are settable, whereas the
 * settings interface makes them read-only.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using Cryptography.Signature;
    using Claims.Interfaces;

    public interface IRelyingParty
    {
        string Id { get; }

        X509Certificate2 EncipherCertificate { get; }

        X509Certificate2 SigningCertificate { get; }

        IXmlSignature XmlSignatureAlgorithm { get; }

        TimeSpan DefaultTokenLifetime { get; set; }

        TimeSpan MaxTokenLifetime { get; set; }

        ImpersonationLevel ImpersonationLevel { get; }
    }
}
