/*
 * Keeps trusted issuers keyed by string id through the inherited Dictionary, alongside one
 * decipher certificate. Both constructors store that certificate, whether the map starts empty or
 * is copied from an existing dictionary.
 */
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    /// <summary>
    /// Collection of trusted issuers indexed on certificate Id identifier.
    /// </summary>
    public class TrustedIssuersBase : Dictionary<string, ITrustedIssuer>, ITrustedIssuers
    {
        public TrustedIssuersBase(X509Certificate2 decipher)
        {
            DecipherCertificate = decipher;
        }

        /// <summary>
        /// Copies the supplied entries, and a null dictionary makes the base constructor throw
        /// ArgumentNullException.
        /// </summary>
        public TrustedIssuersBase(IDictionary<string, ITrustedIssuer> trustedIssuers, X509Certificate2 decipher)
            : base(trustedIssuers)
        {
            DecipherCertificate = decipher;
        }

        /// <summary>
        /// Gets the decipher certificate
        /// </summary>
        public X509Certificate2 DecipherCertificate { get; protected set; }
    }
}
