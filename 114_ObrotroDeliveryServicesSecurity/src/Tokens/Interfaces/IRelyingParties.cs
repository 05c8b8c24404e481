/*
 * Maps string keys to relying parties. It also exposes a signing certificate, a list of signing
 * certificates, and default and maximum token lifetimes.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    public interface IRelyingParties : IDictionary<string, IRelyingParty>
    {
        X509Certificate2 SigningCertificate { get; }

        List<X509Certificate2> SigningCertificates { get; }

        TimeSpan DefaultTokenLifetime { get; }

        TimeSpan MaxTokenLifetime { get; }
    }
}
