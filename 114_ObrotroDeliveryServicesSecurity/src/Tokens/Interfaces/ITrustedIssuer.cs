/*
 * Resolved trusted issuer: id, a decipher certificate, one verify certificate plus a list of
 * verify certificates, an XML signature algorithm, and a location URI.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
    using Cryptography.Signature;

    public interface ITrustedIssuer
    {
        string Id { get; }

        X509Certificate2 DecipherCertificate { get; }

        X509Certificate2 VerifyCertificate { get; }

        List<X509Certificate2> VerifyCertificates { get; }

        IXmlSignature XmlSignatureAlgorithm { get; }

        Uri Location { get; }
    }
}
