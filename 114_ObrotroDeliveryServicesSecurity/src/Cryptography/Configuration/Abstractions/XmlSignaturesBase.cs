namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
    using Interfaces;
    using Signature;

    /// <summary>
    /// XML signature algorithms keyed by the OID of the signature algorithm of the certificates
    /// they suit.
    /// </summary>
    public class XmlSignaturesBase : Dictionary<string, IXmlSignature>, IXmlSignatures
    {
        /// <summary>
        /// Returns the algorithm for the certificate's own signature algorithm, or null when none is held.
        /// </summary>
        public IXmlSignature GetSignature(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            IXmlSignature signature;
            return TryGetValue(certificate.SignatureAlgorithm.Value, out signature) ? signature : null;
        }
    }
}
