namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    using System;
    using System.Xml;
    using Obrotro.DeliveryServices.Security.Properties;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// This class provides static methods to sign Xml documents and to 
    /// verify those signatures.
    /// </summary>
    public static class SignXml
    {
        /// <summary>
        /// Signs the specified document.
        /// </summary>
        /// <param name="toBeSigned">An xml document to be signed.</param>
        /// <param name="signingCert">Certificate to sign with.</param>
        /// <param name="xmlSignatureAlgorithm">Signature algorithm to use.</param>
        /// <exception cref="ArgumentNullException">One of the arguments was null.</exception>
        /// <exception cref="ArgumentException">The specified certificate has no private key.</exception>
        public static void Sign(XmlDocument toBeSigned, X509Certificate2 signingCert, IXmlSignature xmlSignatureAlgorithm)
        {
            // Arguments are checked in order: document, certificate, private key, algorithm.
            if (toBeSigned == null)
            {
                throw new ArgumentNullException("toBeSigned");
            }

            // If the document is non-empty, then there must be children.
            if (toBeSigned.DocumentElement != null && !toBeSigned.HasChildNodes)
            {
                throw new ArgumentException(Resources.DocNodeAndChildrenRequired);
            }

            if (signingCert == null)
            {
                throw new ArgumentNullException("signingCert");
            }

            // Checked here, so a missing key reports the certificate's thumbprint before any
            // signing begins.
            if (!signingCert.HasPrivateKey)
            {
                throw new ArgumentException(String.Format(Resources.CertificateWithNoPrivateKeyFormat, signingCert.Thumbprint));
            }

            if (xmlSignatureAlgorithm == null)
            {
                throw new ArgumentNullException("xmlSignatureAlgorithm");
            }

            // The signing itself, and any change to the document, is done by the algorithm object.
            xmlSignatureAlgorithm.Sign(toBeSigned, signingCert);
        }

        /// <summary>
        /// Verifies the signature of the specified signed document.
        /// </summary>
        /// <param name="signedDoc">The signed doc.</param>
        /// <param name="verifying">The certificate to verify with.</param>
        /// <param name="xmlSignatureAlgorithm">Xml signing implementation.</param>
        /// <returns>
        /// 	<c>true</c> if the signature of the specified signed doc is valid; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">One of the arguments provided was null.</exception>
        /// <exception cref="ArgumentException">signedDoc is invalid.</exception>
        public static bool Verify(XmlDocument signedDoc, X509Certificate2 verifying, IXmlSignature xmlSignatureAlgorithm)
        {
            // A null document is rejected before the child-node check reads it.
            if (signedDoc == null)
            {
                throw new ArgumentNullException("signedDoc");
            }

            // This check must be here, because the verify accountrements only look for signature references
            // pointing to the document element - so an empty document is considered invalid. 
            if (!signedDoc.HasChildNodes)
            {
                throw new ArgumentException(Resources.DocNodeAndChildrenRequired);
            }

            if (verifying == null)
            {
                throw new ArgumentNullException("verifying");
            }

            if (xmlSignatureAlgorithm == null)
            {
                throw new ArgumentNullException("xmlSignatureAlgorithm");
            }

            // The result comes only from the algorithm. False means the signature did not check
            // out, and exceptions from the algorithm pass through.
            return xmlSignatureAlgorithm.Verify(signedDoc, verifying);
        }
    }
}
