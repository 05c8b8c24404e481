namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Security.Cryptography;
    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Cipher that uses a shared secret and a shared IV.
    /// </summary>
    public class StringCipher : IStringCipher, IDisposable
    {
        /// <summary>
        /// The algorithm
        /// </summary>
        private readonly SymmetricAlgorithm Algorithm;

        /// <summary>
        /// The shared secret key.
        /// </summary>
        private readonly byte[] Key;

        /// <summary>
        /// The shared initialization vector.
        /// </summary>
        private readonly byte[] IV;

        /// <summary>
        /// Indicates whether or not the algorithm should be disposed of
        /// </summary>
        private readonly bool OwnAlgorithm;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringCipher"/> class.
        /// </summary>
        /// <param name="key">The shared secret.</param>
        /// <param name="iv">The shared initialization vector.</param>
        public StringCipher(byte[] key, byte[] iv)
            : this(key, iv, new SymmetricCipher().Algorithm)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StringCipher"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="iv">The iv.</param>
        /// <param name="algorithm">The algorithm.</param>
        /// <param name="ownAlgorithm">if set to <c>true</c> [own algorithm].</param>
        /// <exception cref="System.ArgumentNullException">
        /// algorithm
        /// or
        /// key
        /// or
        /// iv
        /// </exception>
        public StringCipher(byte[] key, byte[] iv, SymmetricAlgorithm algorithm, bool ownAlgorithm = true)
        {
            if (algorithm == null)
            {
                throw new ArgumentNullException("algorithm");
            }

            if ((key == null) || (key.Length == 0))
            {
                throw new ArgumentNullException("key");
            }

            if ((iv == null) || (iv.Length == 0))
            {
                throw new ArgumentNullException("iv");
            }

            this.OwnAlgorithm = ownAlgorithm;

            // IV check
            if (iv.Length != (algorithm.BlockSize >> 3))
            {
                throw new ArgumentOutOfRangeException("iv", iv.Length, string.Format(CultureInfo.InvariantCulture, Resources.IVSizeMustMatchBlockSizeFormat, iv.Length << 3, algorithm.BlockSize));
            }

            this.Algorithm = algorithm;
            this.Key = key;
            this.IV = iv;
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

            return SymmetricCipher.ApplyCryptoTransform(this.Algorithm.CreateEncryptor(this.Key, this.IV), Algorithms.GetBytes(toEncrypt));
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

            return Algorithms.GetString(SymmetricCipher.ApplyCryptoTransform(this.Algorithm.CreateDecryptor(this.Key, this.IV), toDecrypt));
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, 
        /// or resetting unmanaged resources
        /// </summary>
        public void Dispose()
        {
            if ((this.Algorithm != null) && (this.OwnAlgorithm))
            {
                this.Algorithm.Clear();
            }
        }
    }
}
