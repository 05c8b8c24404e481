namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Cryptography.Xml;
    using System.Xml;

    /// <summary>
    /// An enveloped XML signature over the whole document, with the signature and digest methods
    /// that the configuration names; the signing certificate travels in the key info.
    /// </summary>
    public class EnvelopedXmlSignature : IXmlSignature
    {
        public string SignatureUri { get; set; }

        public string DigestMethod { get; set; }

        public void Sign(XmlDocument document, X509Certificate2 certificate)
        {
            var signedXml = new SignedXml(document) { SigningKey = certificate.GetRSAPrivateKey() };
            signedXml.SignedInfo.SignatureMethod = SignatureUri;
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;

            var reference = new Reference(string.Empty) { DigestMethod = DigestMethod };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);

            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
        }

        public bool Verify(XmlDocument document, X509Certificate2 certificate)
        {
            var signatures = document.DocumentElement.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }

            var signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            var reference = signedXml.SignedInfo.References.Count == 1 ? (Reference)signedXml.SignedInfo.References[0] : null;
            return signedXml.SignedInfo.SignatureMethod == SignatureUri && reference != null && reference.DigestMethod == DigestMethod
                && signedXml.CheckSignature(certificate, true);
        }
    }
}
