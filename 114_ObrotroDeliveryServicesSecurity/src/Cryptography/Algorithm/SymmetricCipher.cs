using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;

    /// <summary>
    /// Symmetric encryption of bytes.
    /// 
    /// Other algorithms are supported via crypto.config entries.
    /// </summary>
    [Localizable(false)]
    public class SymmetricCipher
    {
        /// <summary>
        /// The Crypto Config name for a SymmetricAlgorithm Algorithm
        /// </summary>
        public const string CryptoConfigName = "ObrotroStoreFrontSymmetricAlgorithm";

        /// <summary>
        /// The block encapsulating length.
        /// </summary>
        private const int KeyLengthBytes = 4;

        /// <summary>
        /// Gets an instance of the symmetric algorithm to use
        /// </summary>
        public SymmetricAlgorithm Algorithm
        {
            get
            {
                return (CryptoConfig.CreateFromName(CryptoConfigName) as SymmetricAlgorithm) ?? new AesCryptoServiceProvider();
            }
        }

        /// <summary>
        /// Generates a new key data block to be shared for an encryption session.
        /// </summary>
        /// <returns>
        /// A byte array of new key data.
        /// </returns>
        public byte[] GenerateNewKeyData()
        {
            using (var aes = this.Algorithm)
            {
                aes.GenerateKey();
                aes.GenerateIV();

                byte[] key = aes.Key;
                byte[] iv = aes.IV;

                var result = new byte[key.Length + iv.Length + KeyLengthBytes];
                int length = key.Length;

                byte[] foo = BitConverter.GetBytes(length);
                Array.Copy(foo, 0, result, 0, KeyLengthBytes);
                Array.Copy(key, 0, result, KeyLengthBytes, key.Length);
                Array.Copy(iv, 0, result, key.Length + KeyLengthBytes, iv.Length);

                return result;
            }
        }

        /// <summary>
        /// Encrypts the given string with the supplied key data.
        /// </summary>
        /// <param name="toEncrypt">The string to be encpyrted.</param>
        /// <param name="keyData">The keyData to use for the encryption key and IV.</param>
        /// <param name="compressFirst">compress the data prior tor encrypting?</param>
        /// <returns>
        /// The encrypted data.
        /// </returns>
        public string EncryptString(string toEncrypt, byte[] keyData, bool compressFirst)
        {
            if (toEncrypt == null)
            {
                throw new ArgumentNullException("toEncrypt");
            }

            return PackEncrypted(
                this.Encrypt(compressFirst ? 
                            StringCompressor.Compress(toEncrypt) : 
                            Algorithms.GetBytes(toEncrypt), keyData), compressFirst);
        }

        /// <summary>
        /// Encrypts the given data with the supplied key data using symmetric cipher returning the underlying encrypted bytes.
        /// </summary>
        /// <param name="toEncrypt">The data to be encpyrted.</param>
        /// <param name="keyData">The keyData to use for the encryption key and IV.</param>
        /// <returns>
        /// The encrypted data.
        /// </returns>
        public byte[] Encrypt(byte[] toEncrypt, byte[] keyData)
        {
            if (toEncrypt == null)
            {
                throw new ArgumentNullException("toEncrypt");
            }

            if (keyData == null)
            {
                throw new ArgumentNullException("keyData");
            }

            return this.Symmetric(toEncrypt, keyData, true);
        }

        /// <summary>
        /// Decrypts the given string with the given key data.
        /// </summary>
        /// <param name="toDecrypt">The raw data to be decrypted.</param>
        /// <param name="keyData">The keyData to use for the encryption key and IV.</param>
        /// <returns>The original string contents.</returns>
        public string DecryptString(string toDecrypt, byte[] keyData)
        {
            if (string.IsNullOrEmpty(toDecrypt))
            {
                throw new ArgumentNullException("toDecrypt");
            }

            if (keyData == null)
            {
                throw new ArgumentNullException("keyData");
            }

            byte[] encryptedBytes;
            bool compressed;
            UnpackEncrypted(toDecrypt, out encryptedBytes, out compressed);

            return (Convert.ToBoolean(compressed)) ?
                        StringCompressor.Decompress(this.Decrypt(encryptedBytes, keyData)) :
                        Algorithms.GetString(this.Decrypt(encryptedBytes, keyData));
        }

        /// <summary>
        /// Decrypts the data using the given key data.
        /// </summary>
        /// <param name="toDecrypt">The data to be decrypted.</param>
        /// <param name="keyData">The key data to use.</param>
        /// <returns>The original raw bytes.</returns>
        public byte[] Decrypt(byte[] toDecrypt, byte[] keyData)
        {
            if (toDecrypt == null)
            {
                throw new ArgumentNullException("toDecrypt");
            }

            if (keyData == null)
            {
                throw new ArgumentNullException("keyData");
            }

            return this.Symmetric(toDecrypt, keyData, false);
        }

        /// <summary>
        /// Splits a new key data block into its component key and initialization vector.
        /// </summary>
        /// <param name="newKeyData">New key data previously returned by <see cref="GenerateNewKeyData" />.</param>
        /// <param name="key">The resulting key.</param>
        /// <param name="iv">The resulting initialization vector.</param>
        /// <exception cref="System.ArgumentException">Thrown if newKeyData is too short</exception>
        private static void SplitKeyData(byte[] newKeyData, out byte[] key, out byte[] iv)
        {
            if (newKeyData == null)
            {
                throw new ArgumentNullException("newKeyData");
            }

            if (newKeyData.Length <= KeyLengthBytes)
            {
                throw new ArgumentException(Resources.KeyDataTooShort);
            }

            int keyLength = BitConverter.ToInt32(newKeyData, 0);
            int ivLength = newKeyData.Length - (keyLength + KeyLengthBytes);

            key = new byte[keyLength];
            iv = new byte[ivLength];

            Array.Copy(newKeyData, 4, key, 0, keyLength);
            Array.Copy(newKeyData, keyLength + KeyLengthBytes, iv, 0, ivLength);
        }

        /// <summary>
        /// Packs encrypted data suitable for transmission.
        /// </summary>
        /// <param name="encrypted">The data to be packed.</param>
        /// <param name="compressed">compression flag for Base64 encoding of packed data.</param>
        /// <returns>Packed data.</returns>
        private static string PackEncrypted(byte[] encrypted, bool compressed)
        {
            var encryptedOffByOne = new byte[encrypted.Length + 1];
            encryptedOffByOne[0] = Convert.ToByte(compressed ? 1 : 0);

            Array.Copy(encrypted, 0, encryptedOffByOne, 1, encrypted.Length);

            return Algorithms.GetBase64String(encryptedOffByOne);
        }

        /// <summary>
        /// Unpacks encrypted data packed with <see cref="PackEncrypted" />.
        /// </summary>
        /// <param name="packed">The data which was packed by <see cref="PackEncrypted" />.</param>
        /// <param name="toDecrypt">The resulting decrypted data</param>
        /// <param name="compressed">indicates whether the packed data was compressed or not as per the Base64 indicator.</param>
        private static void UnpackEncrypted(string packed, out byte[] toDecrypt, out bool compressed)
        {
            var decoded = Algorithms.FromBase64String(packed);

            toDecrypt = new byte[decoded.Length - 1];
            Array.Copy(decoded, 1, toDecrypt, 0, toDecrypt.Length);

            compressed = Convert.ToBoolean(decoded[0]);
        }

        /// <summary>
        /// Applies a crypto transform to data.
        /// </summary>
        /// <param name="transform">The transformation to apply.</param>
        /// <param name="toTransform">The data to be transformed.</param>
        /// <returns>
        /// The result of the transform.
        /// </returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Memory Stream is encapsulated within a crypostream used")]
        public static byte[] ApplyCryptoTransform(ICryptoTransform transform, byte[] toTransform)
        {
            if (transform == null)
            {
                throw new ArgumentNullException("transform");
            }

            if (toTransform == null)
            {
                throw new ArgumentNullException("toTransform");
            }

            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(toTransform, 0, toTransform.Length);
                    cryptoStream.Close();
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Symmetrics the specified to encrypt.
        /// </summary>
        /// <param name="data">The input.</param>
        /// <param name="keyData">The key data.</param>
        /// <param name="encrypt">if set to <c>true</c> [encrypt].</param>
        /// <returns>The result of the operation.</returns>
        private byte[] Symmetric(byte[] data, byte[] keyData, bool encrypt)
        {
            byte[] key, iv;
            SplitKeyData(keyData, out key, out iv);

            using (SymmetricAlgorithm symmetric = this.Algorithm)
            using (ICryptoTransform transform = encrypt ? symmetric.CreateEncryptor(key, iv) : symmetric.CreateDecryptor(key, iv))
            {
                return ApplyCryptoTransform(transform, data);
            }
        }
    }
}
