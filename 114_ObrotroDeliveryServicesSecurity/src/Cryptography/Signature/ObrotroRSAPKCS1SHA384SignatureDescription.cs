/*
 * Describes RSA PKCS#1 signatures that use SHA-384 as the digest, passing that digest to the
 * shared base description.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    using System.Security.Cryptography;

    /// <summary>
    /// Signature description for PKCS#1 with SHA-384.
    /// </summary>
    public class ObrotroRSAPKCS1SHA384SignatureDescription : RSAPKCS1SHASignatureDescription
    {
        /// <summary>
        /// The digest is named by the provider's full type name, which the base hands to each
        /// formatter it creates.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public ObrotroRSAPKCS1SHA384SignatureDescription()
            : base(typeof(SHA384CryptoServiceProvider).FullName)
        {
        }
    }
}
