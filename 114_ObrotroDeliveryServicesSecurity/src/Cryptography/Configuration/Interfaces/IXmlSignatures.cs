/*
 * Maps string keys to XML signature algorithms, and can also pick one for a given X509
 * certificate.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
    using Security.Cryptography.Signature;

    public interface IXmlSignatures : IDictionary<string, IXmlSignature>
    {
        IXmlSignature GetSignature(X509Certificate2 certificate);
    }
}
