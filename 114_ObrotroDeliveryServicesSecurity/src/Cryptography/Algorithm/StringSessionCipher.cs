namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;   
    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Cipher that uses a shared secret and a pair of IVs for an in-place session.
    /// </summary>
    public class StringSessionCipher : IStringCipher, IDisposable
    {
        /// <summary>
        /// The algorithm
        /// </summary>
        private readonly SymmetricAlgorithm Algorithm;

        /// <summary>
        /// The hash algorithm used to perturb the IV after Decrypt/Encrypt
        /// </summary>
        private readonly HashAlgorithm Hash;

        /// <summary>
        /// The shared secret key.
        /// </summary>
        protected readonly byte[] Key;

        /// <summary>
        /// Whether the algorithm should be disposed of
        /// </summary>
        private readonly bool OwnAlgorithm;

        /// <summary>
        /// Gets the encryption initialization vector.
        /// </summary>
        protected byte[] EncryptIV { get; private set; }

        /// <summary>
        /// Gets the decryption initialization vector.
        /// </summary>
        protected byte[] DecryptIV { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringSessionCipher"/> class.
        /// </summary>
        /// <param name="key">The shared secret.</param>
        /// <param name="encryptIV">The initialization vector to be used by the encryptor.</param>
        /// <param name="decryptIV">The initialization vector to be used by the decryptor.</param>
        public StringSessionCipher(byte[] key, byte[] encryptIV, byte[] decryptIV)
            : this(key, encryptIV, decryptIV, new SymmetricCipher().Algorithm, new Hash().Algorithm)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringSessionCipher"/> class using the given key, encrypt and decrypt IVs and algorithms
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="encryptIV">The encrypt IV.</param>
        /// <param name="decryptIV">The decrypt IV.</param>
        /// <param name="algorithm">The algorithm.</param>
        /// <param name="hashAlgorithm">The hash algorithm.</param>
        /// <param name="ownAlgorithm">if set to <c>true</c> [own algorithm].</param>
        public StringSessionCipher(byte[] key, byte[] encryptIV, byte[] decryptIV, SymmetricAlgorithm algorithm, HashAlgorithm hashAlgorithm, bool ownAlgorithm = true)
        {
            if (algorithm == null)
            {
                throw new ArgumentNullException("algorithm");
            }

            if (hashAlgorithm == null)
            {
                throw new ArgumentNullException("hashAlgorithm");
            }

            if ((key == null) || (key.Length == 0))
            {
                throw new ArgumentNullException("key");
            }

            if ((encryptIV == null) || (encryptIV.Length == 0))
            {
                throw new ArgumentNullException("encryptIV");
            }

            if ((decryptIV == null) || (decryptIV.Length == 0))
            {
                throw new ArgumentNullException("decryptIV");
            }

            this.OwnAlgorithm = ownAlgorithm;

            // IV checks
            if (encryptIV.Length != (algorithm.BlockSize >> 3))
            {
                throw new ArgumentOutOfRangeException("encryptIV", encryptIV.Length, String.Format(CultureInfo.InvariantCulture, Resources.IVSizeMustMatchBlockSizeFormat, encryptIV.Length << 3, algorithm.BlockSize));
            }

            if (encryptIV.Length > (hashAlgorithm.HashSize >> 3))
            {
                throw new ArgumentOutOfRangeException("hashAlgorithm", hashAlgorithm.HashSize, String.Format(CultureInfo.InvariantCulture, Resources.IVSizeMustMatchHashSizeFormat, encryptIV.Length << 3, hashAlgorithm.HashSize));
            }

            if (decryptIV.Length != (algorithm.BlockSize >> 3))
            {
                throw new ArgumentOutOfRangeException("decryptIV", decryptIV.Length, String.Format(CultureInfo.InvariantCulture, Resources.IVSizeMustMatchBlockSizeFormat, decryptIV.Length << 3, algorithm.BlockSize));
            }

            if (decryptIV.Length > (hashAlgorithm.HashSize >> 3))
            {
                throw new ArgumentOutOfRangeException("hashAlgorithm", hashAlgorithm.HashSize, String.Format(CultureInfo.InvariantCulture, Resources.IVSizeMustMatchHashSizeFormat, decryptIV.Length << 3, hashAlgorithm.HashSize));
            }

            this.Algorithm = algorithm;
            this.Hash = hashAlgorithm;
            this.Key = key;
            this.EncryptIV = encryptIV;
            this.DecryptIV = decryptIV;
        }

        /// <summary>
        /// Encrypts the specified string, returning a Base64 encoded representation of the encrypted bytes.
        /// </summary>
        /// <param name="toEncrypt">The string to encrypt.</param>
        /// <returns>
        /// Base64 encoded representation of the encrypted bytes.
        /// </returns>
        public string Encrypt(string toEncrypt)
        {
            return Algorithms.GetBase64String(this.EncryptRaw(toEncrypt));
        }

        /// <summary>
        /// Decrypts the given string.
        /// </summary>
        /// <param name="toDecrypt">A Base64 encoded string of encrypted bytes.</param>
        /// <returns>
        /// The original contents of the encrypted bytes.
        /// </returns>
        public string Decrypt(string toDecrypt)
        {
            if (string.IsNullOrEmpty(toDecrypt))
            {
                throw new ArgumentNullException("toDecrypt");
            }

            return this.DecryptRaw(Algorithms.FromBase64String(toDecrypt));
        }

        /// <summary>
        /// Encrypts the specified string returning the raw encrypted bytes.
        /// </summary>
        /// <param name="toEncrypt">The input.</param>
        /// <returns>
        /// The raw encrypted bytes.
        /// </returns>
        public byte[] EncryptRaw(string toEncrypt)
        {
            if (toEncrypt == null)
            {
                throw new ArgumentNullException("toEncrypt");
            }

            byte[] result = SymmetricCipher.ApplyCryptoTransform(this.Algorithm.CreateEncryptor(this.Key, this.EncryptIV), Algorithms.GetBytes(toEncrypt));
            this.EncryptIV = this.NextIV(this.EncryptIV);
            return result;
        }

        /// <summary>
        /// Decrypts the raw data using expected to be generated using <see cref="EncryptRaw" />.
        /// </summary>
        /// <param name="toDecrypt">The raw data from <see cref="EncryptRaw" />.</param>
        /// <returns>
        /// The original contents of the encrypted bytes.
        /// </returns>
        public string DecryptRaw(byte[] toDecrypt)
        {
            if (toDecrypt == null)
            {
                throw new ArgumentNullException("toDecrypt");
            }

            byte[] decrypted = SymmetricCipher.ApplyCryptoTransform(this.Algorithm.CreateDecryptor(this.Key, this.DecryptIV), toDecrypt);
            this.DecryptIV = this.NextIV(this.DecryptIV);

            return Algorithms.GetString(decrypted);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if ((this.Algorithm != null) && (this.OwnAlgorithm))
            {
                this.Algorithm.Clear();
            }

            if (this.Hash != null)
            {
                this.Hash.Clear();
            }
        }

        /// <summary>
        /// Nexts the IV.
        /// </summary>
        /// <param name="currentIV">The current IV.</param>
        /// <returns>The result of the operation.</returns>
        private byte[] NextIV(byte[] currentIV)
        {
            byte[] hash = this.Hash.ComputeHash(currentIV);
            byte[] newIV = new byte[currentIV.Length];
            Buffer.BlockCopy(hash, 0, newIV, 0, currentIV.Length);
            return newIV;
        }
    }
}
