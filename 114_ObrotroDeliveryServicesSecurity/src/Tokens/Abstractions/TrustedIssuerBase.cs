using Obrotro.DeliveryServices.Security.Cryptography.Signature;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    /// <summary>
    /// Encapsulates information about trusted issuers of tokens
    /// </summary>
    public class TrustedIssuerBase : ITrustedIssuer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TrustedIssuerBase(string id, X509Certificate2 decipher, List<X509Certificate2> verifiers, IXmlSignature xmlSignatureAlgorithm, Uri location)
        {
            // Only the verifier list is set here; VerifyCertificate stays null, so callers must
            // check which of the two forms was used.
            Id = id;
            DecipherCertificate = decipher;
            // The list is stored by reference, so adding to it afterwards changes the certificates
            // this issuer verifies with.
            VerifyCertificates = verifiers;
            Location = location;
            XmlSignatureAlgorithm = xmlSignatureAlgorithm;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrustedIssuerBase(string id, X509Certificate2 decipher, X509Certificate2 verify, IXmlSignature xmlSignatureAlgorithm, Uri location)
        {
            Id = id;
            DecipherCertificate = decipher;
            // Only the single verifier is set here; VerifyCertificates stays null.
            VerifyCertificate = verify;
            Location = location;
            XmlSignatureAlgorithm = xmlSignatureAlgorithm;
        }

        /// <summary>
        /// Gets the ID
        /// </summary>
        public string Id { get; protected set; }

        /// <summary>
        /// Gets the decipher certificate
        /// </summary>
        public X509Certificate2 DecipherCertificate { get; protected set; }

        /// <summary>
        /// Gets the verify certificate
        /// </summary>
        public X509Certificate2 VerifyCertificate { get; protected set; }

        /// <summary>
        /// Gets the collection of verify certificates
        /// </summary>
        public List<X509Certificate2> VerifyCertificates { get; protected set; }

        /// <summary>
        /// Gets the XML signature algorithm
        /// </summary>
        public IXmlSignature XmlSignatureAlgorithm { get; protected set; }

        /// <summary>
        /// Gets the URI
        /// </summary>
        public Uri Location { get; protected set; }
    }
}
