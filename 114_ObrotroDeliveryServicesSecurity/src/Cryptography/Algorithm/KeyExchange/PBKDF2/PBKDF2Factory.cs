using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.PBKDF2
{
    /// <summary>
    /// Factory class for creating CNG or Managed PBKDF2 key derivation algorithms.
    /// </summary>
    public class PBKDF2Factory
    {
        /// <summary>
        /// Creates a new instance of the <see cref="BCryptKeyDerivation"/> class.
        /// </summary>
        /// <param name="passphrase">The passphrase.</param>
        /// <param name="salt">The salt.</param>
        /// <returns>Returns a new <see cref="BCryptKeyDerivation"/>implementation.</returns>
        public static BCryptKeyDerivation Create(string passphrase, string salt)
        {
            // Both strings go through GetBytesFromString, so the passphrase bytes depend on that
            // encoding. Changing the encoding changes every derived key.
            return Create(BCryptKeyDerivation.GetBytesFromString(passphrase), BCryptKeyDerivation.GetBytesFromString(salt));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BCryptKeyDerivation"/> class.
        /// </summary>
        /// <param name="passphrase">The passphrase.</param>
        /// <param name="salt">The salt.</param>
        /// <returns>Returns a new <see cref="BCryptKeyDerivation"/>implementation.</returns>
        public static BCryptKeyDerivation Create(string passphrase, byte[] salt)
        {
            return Create(BCryptKeyDerivation.GetBytesFromString(passphrase), salt);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BCryptKeyDerivation"/> class.
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <param name="salt">The salt.</param>
        /// <returns>Returns a new <see cref="BCryptKeyDerivation"/>implementation.</returns>
        public static BCryptKeyDerivation Create(byte[] secret, string salt)
        {
            return Create(secret, BCryptKeyDerivation.GetBytesFromString(salt));
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BCryptKeyDerivation"/> class.
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <param name="salt">The salt.</param>
        /// <returns>Returns a new <see cref="BCryptKeyDerivation"/>implementation.</returns>
        public static BCryptKeyDerivation Create(byte[] secret, byte[] salt)
        {
            // Null and empty inputs are rejected before the implementation is chosen, so both
            // paths reject the same inputs.
            if (secret == null || secret.Length == 0)
            {
                throw new ArgumentNullException("secret");
            }

            if (salt == null || salt.Length == 0)
            {
                throw new ArgumentNullException("salt");
            }

            // The managed fallback is created with a null HMAC, which selects HMAC-SHA256, and
            // with its default 10000 iterations. This matches the SHA-256 and 10000-iteration
            // settings the native class uses.
            return !BCryptKeyDerivation.IsSupported() ? new PBKDF2Managed(secret, salt, null) : (BCryptKeyDerivation)new PBKDF2Cng(secret, salt);
        }
    }
}
