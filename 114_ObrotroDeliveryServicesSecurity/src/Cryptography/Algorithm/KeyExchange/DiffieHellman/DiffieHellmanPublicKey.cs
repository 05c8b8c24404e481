using System;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.DiffieHellman
{
    /// <summary>
    /// This class represents the public key in a DH key exchange. The public key is represents the "DHPUBLIC" blob created by the CNG API.
    /// </summary>
    public class DiffieHellmanPublicKey
    {
        /// <summary>
        /// The bytes of the public key blob.
        /// </summary>
        protected byte[] bytes;

        /// <summary>
        /// Gets the byte array describing the key.
        /// </summary>
        /// <remarks>
        /// The resulting value has no stucture internally.
        /// </remarks>
        public byte[] Key
        {
            // Returns the internal array, not a copy, so a caller's changes alter this key.
            get { return this.bytes; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiffieHellmanPublicKey" /> class.
        /// </summary>
        /// <param name="size">The size of the key blob.</param>
        public DiffieHellmanPublicKey(uint size)
        {
            // The blob starts zero-filled at the given size.
            this.bytes = new byte[size];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiffieHellmanPublicKey" /> class.
        /// </summary>
        /// <param name="publicKey">A byte array representation of the public key.</param>
        public DiffieHellmanPublicKey(byte[] publicKey)
        {
            // Stores the reference without copying; null is accepted.
            this.bytes = publicKey;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiffieHellmanPublicKey" /> class from a base64 string representation.
        /// </summary>
        /// <param name="base64">The base64 representation of the public key.</param>
        public DiffieHellmanPublicKey(string base64)
        {
            // Null or empty input leaves Key null, which AgreeSecret rejects. Malformed base64
            // throws FormatException.
            if (!string.IsNullOrEmpty(base64))
            {
                this.bytes = Convert.FromBase64String((string)base64);
            }
        }

        /// <summary>
        /// Returns the base64 representation of the public key.
        /// </summary>
        /// <returns>Base64 representation of the PublicKey.</returns>
        public override string ToString()
        {
            // ToString never returns null; a null key gives an empty string.
            if (this.bytes != null)
            {
                return Convert.ToBase64String(this.bytes);
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts a handle from <see cref="KeyExchangeAPI.BCryptGenerateKeyPair"/> to a <see cref="DiffieHellmanPublicKey"/>.
        /// </summary>
        /// <param name="hKey">The key handle.</param>
        /// <returns><see cref="DiffieHellmanPublicKey"/></returns>
        /// <exception cref="CryptographicException"></exception>
        public static DiffieHellmanPublicKey GetPublicKey(KeyExchangeAPI.SafeBCryptKeyHandle hKey)
        {
            // IntPtr.Zero exports the blob unencrypted.
            return DiffieHellmanPublicKey.GetPublicKey(hKey, IntPtr.Zero);
        }

        /// <summary>
        /// Converts a handle from <see cref="KeyExchangeAPI.BCryptGenerateKeyPair" /> to a <see cref="DiffieHellmanPublicKey" />.
        /// </summary>
        /// <param name="hKey">The key handle.</param>
        /// <param name="hExportKey">An optional key to be used when exporting (e.g. an AES symmetric key).</param>
        /// <returns>
        /// <see cref="DiffieHellmanPublicKey" />
        /// </returns>
        /// <exception cref="System.Security.Cryptography.CryptographicException"></exception>
        /// <remarks>The exported blob does not include the private key.</remarks>
        public static DiffieHellmanPublicKey GetPublicKey(KeyExchangeAPI.SafeBCryptKeyHandle hKey, IntPtr hExportKey)
        {
            // First call of a two-call pattern: a null buffer makes CNG report the size. For a
            // 2048-bit key the DH public blob is 8 + 3 × 256 = 776 bytes.
            uint size = 0;
            // size the blob
            uint status = KeyExchangeAPI.BCryptExportKey(hKey, hExportKey, "DHPUBLICBLOB", /*OPTIONAL*/ null, /*size*/ 0, ref size, /* no encryption */0);
            if (!KeyExchangeAPI.NT_SUCCESS(status))
            {
                throw new CryptographicException(string.Format(Properties.Resources.BCryptExportKey_Get_Size_FailedFormat, status));
            }
            byte[] bytes = new byte[size];
            // export the blob
            status = KeyExchangeAPI.BCryptExportKey(hKey, hExportKey, "DHPUBLICBLOB", bytes, size, ref size, /* no encryption */0);
            // The second call writes into the sized buffer and updates size.
            if (!KeyExchangeAPI.NT_SUCCESS(status))
            {
                throw new CryptographicException(string.Format(Properties.Resources.BCryptExportKey_Get_Key_FailedFormat, status));
            }

            // The new instance wraps the array without copying.
            return new DiffieHellmanPublicKey(bytes);
        }
    }
}
