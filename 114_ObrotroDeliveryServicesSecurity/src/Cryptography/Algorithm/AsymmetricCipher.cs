namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Asymmetric encryption of bytes (RSA with OAEP padding) with a certificate's key pair: the
    /// public key encrypts, the private key decrypts. Used to wrap symmetric key data.
    /// </summary>
    public class AsymmetricCipher
    {
        /// <summary>
        /// Encrypts <paramref name="toEncrypt"/> with the certificate's public key.
        /// </summary>
        public byte[] Encrypt(byte[] toEncrypt, X509Certificate2 certificate)
        {
            if (toEncrypt == null)
            {
                throw new ArgumentNullException("toEncrypt");
            }
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            using (RSA rsa = certificate.GetRSAPublicKey())
            {
                if (rsa == null)
                {
                    throw new CryptographicException("The certificate has no RSA public key.");
                }
                return rsa.Encrypt(toEncrypt, RSAEncryptionPadding.OaepSHA1);
            }
        }

        /// <summary>
        /// Decrypts <paramref name="toDecrypt"/> with the certificate's private key.
        /// </summary>
        public byte[] Decrypt(byte[] toDecrypt, X509Certificate2 certificate)
        {
            if (toDecrypt == null)
            {
                throw new ArgumentNullException("toDecrypt");
            }
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            using (RSA rsa = certificate.GetRSAPrivateKey())
            {
                if (rsa == null)
                {
                    throw new CryptographicException("The certificate has no RSA private key.");
                }
                return rsa.Decrypt(toDecrypt, RSAEncryptionPadding.OaepSHA1);
            }
        }
    }
}
