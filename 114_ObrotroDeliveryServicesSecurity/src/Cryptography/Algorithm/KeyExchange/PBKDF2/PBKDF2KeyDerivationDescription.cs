using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.PBKDF2
{
    /// <summary>
    /// Specifies a PBKDF2 implementation to provide parameters for <see cref="BCryptKeyDerivation.DeriveKey(SafeHandleWithBuffer,byte[],int)"/>.
    /// </summary>
    public class PBKDF2KeyDerivationDescription : KeyDerivationDescription
    {
        /// <summary>
        /// Stores the iterations.
        /// </summary>
        private readonly byte[] Iterations;

        /// <summary>
        /// Stores the salt.
        /// </summary>
        private readonly byte[] Salt;

        /// <summary>
        /// Stores the hash algorithm.
        /// </summary>
        private readonly string HashAlgorithm;

        /// <summary>
        /// Initializes a new instance of the <see cref="PBKDF2KeyDerivationDescription" /> class.
        /// </summary>
        /// <param name="salt">The salt.</param>
        /// <param name="hashAlgorithm">The algorithm.</param>
        /// <param name="iterations">The number of iterations.</param>
        public PBKDF2KeyDerivationDescription(byte[] salt, string hashAlgorithm = KeyExchangeAPI.AlgorithmName.BCRYPT_SHA256_ALGORITHM, ulong iterations = 10000UL)
            : base(KeyExchangeAPI.AlgorithmName.BCRYPT_PBKDF2_ALGORITHM)
        {
            if (salt == null || salt.Length == 0)
            {
                throw new ArgumentNullException("salt");
            }
            if (String.IsNullOrEmpty(hashAlgorithm))
            {
                throw new ArgumentNullException("hashAlgorithm");
            }
            // Any count below 10 is refused. There is no upper limit.
            if (iterations < 10)
            {
                throw new ArgumentOutOfRangeException("iterations");
            }

            Salt = salt;
            HashAlgorithm = hashAlgorithm;
            // The count is stored as eight bytes in machine byte order, which is little-endian on
            // Windows.
            Iterations = BitConverter.GetBytes(iterations);
            // This must run after all fields are assigned, because GetBufferDescriptions reads
            // them.
            GenerateBuffer();
        }

        /// <summary>
        /// Gets a buffer description for the key derivation.
        /// </summary>
        /// <returns>Returns a description for the key derivation.</returns>
        protected override BufferDesc[] GetBufferDescriptions()
        {
            return new[]
            {
                new BufferDesc { BufferType = KeyExchangeAPI.BCryptBufferType.KDF_SALT, Data = Salt },
                new BufferDesc { BufferType = KeyExchangeAPI.BCryptBufferType.KDF_ITERATION_COUNT, Data = Iterations },
                new BufferDesc { BufferType = KeyExchangeAPI.BCryptBufferType.KDF_HASH_ALGORITHM, Data = BCryptKeyDerivation.GetBytesFromString(HashAlgorithm) },
            };
        }
    }
}
