using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange
{
    /// <summary>
    /// Defines object to provide parameters for <see cref="BCryptKeyDerivation.DeriveKey(SafeHandleWithBuffer, byte[], int)"/>.
    /// </summary>
    public class HashKeyDerivationDescription : KeyDerivationDescription
    {
        /// <summary>
        /// Stores the name of the hash algorithm.
        /// </summary>
        private readonly string HashAlgorithmName;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HashKeyDerivationDescription" /> class.
        /// </summary>
        /// <param name="hashName">Specifies the name of the hash algorithm.</param>
        /// <exception cref="ArgumentNullException">The parameter hashName is <see langword="null"/> or empty.</exception>
        public HashKeyDerivationDescription(string hashName = KeyExchangeAPI.AlgorithmName.BCRYPT_SHA256_ALGORITHM) : base(KeyExchangeAPI.KeyDerivationFunction.BCRYPT_KDF_HASH)
        {
            // An empty or null hash name is rejected, because the native KDF needs a named
            // algorithm.
            if (String.IsNullOrEmpty(hashName))
            {
                throw new ArgumentNullException("hashName");
            }
            HashAlgorithmName = hashName;
            GenerateBuffer();
        }

        /// <summary>
        /// Gets a buffer description for the hash derivation.
        /// </summary>
        /// <returns>Returns a description for the hash derivation.</returns>
        protected override BufferDesc[] GetBufferDescriptions()
        {
            // There is a single buffer, naming the hash that the HASH key derivation function
            // applies to the agreed secret.
            return new[] { new BufferDesc { BufferType = KeyExchangeAPI.BCryptBufferType.KDF_HASH_ALGORITHM, Data = BCryptKeyDerivation.GetBytesFromString(HashAlgorithmName) } };
        }
        #endregion
    }
}
