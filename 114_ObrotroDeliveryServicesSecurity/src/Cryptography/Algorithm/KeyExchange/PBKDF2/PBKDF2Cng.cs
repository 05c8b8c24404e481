using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.PBKDF2
{
    /// <summary>
    /// Platform CNG wrapper class that encapsulates access to a CNG secret derivation function that implements PBKDF2.
    /// </summary>
    public class PBKDF2Cng : BCryptKeyDerivation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PBKDF2Cng" /> class.
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <param name="salt">The salt.</param>
        public PBKDF2Cng(byte[] secret, byte[] salt)
        {
            // The support check comes first, so unsupported systems throw NotSupportedException
            // before the arguments are checked.
            if (!IsSupported())
            {
                throw new NotSupportedException();
            }

            if (secret == null || secret.Length == 0)
            {
                throw new ArgumentNullException("secret");
            }

            if (salt == null || salt.Length == 0)
            {
                throw new ArgumentNullException("salt");
            }

            Salt = salt;
            Secret = secret;
        }

        /// <summary>
        /// Gets <see cref="KeyDerivationDescription"/> that encapsulates the attributes for this <see cref="PBKDF2Cng"/> derived key material by PBKDF2.
        /// </summary>
        /// <returns>Returns a <see cref="PBKDF2KeyDerivationDescription"/>.</returns>
        protected override KeyDerivationDescription GetKeyDerivationDescription()
        {
            // SHA-256 and 10000 iterations are fixed here. They must stay equal to the
            // PBKDF2Managed defaults, or the two implementations derive different keys from the
            // same input.
            return new PBKDF2KeyDerivationDescription(Salt, KeyExchangeAPI.AlgorithmName.BCRYPT_SHA256_ALGORITHM, 10000UL);
        }

        /// <summary>
        /// Gets the Salt.
        /// </summary>
        public byte[] Salt { get; private set; }
    }
}
