/*
 * Signs an XmlDocument with a certificate and verifies a document against one; the signature URI
 * and digest method are both settable.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    using System.Security.Cryptography.X509Certificates;
    using System.Xml;

    public interface IXmlSignature
    {
        void Sign(XmlDocument document, X509Certificate2 certificate);

        bool Verify(XmlDocument document, X509Certificate2 certificate);

        string SignatureUri { get; set; }

        string DigestMethod { get; set; }
    }
}
