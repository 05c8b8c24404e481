namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Cryptography;
    using System.Text;
    using System.IO;

    
    /// <summary>
    /// Calculates the hash of a string.
    /// </summary>
    public class Hash
    {
        /// <summary>
        /// The Crypto Config name for a hashing SymmetricAlgorithmm
        /// </summary>
        public const string CryptoConfigName = "ObrotroStoreFrontHashingAlgorithm";

        /// <summary>
        /// Gets an instance of the hashing Algorithm to use
        /// </summary>
        public HashAlgorithm Algorithm
        {
            get
            {
                return (CryptoConfig.CreateFromName(CryptoConfigName) as HashAlgorithm) ?? new SHA256CryptoServiceProvider();
            }
        }

        /// <summary>
        /// Gets the base-64 encoded hash of <paramref name="valueToHash"/>.
        /// </summary>
        /// <param name="valueToHash">The value to be hashed.</param>
        /// <returns>The base-64 encoded hash.</returns>
        public string GetHash(string valueToHash)
        {
            return Convert.ToBase64String(this.GetHashBytes(valueToHash));
        }

        /// <summary>
        /// Gets the bytes of the hash of <paramref name="valueToHash"/>.
        /// </summary>
        /// <param name="valueToHash">The value to be hashed.</param>
        /// <returns>The bytes of the hash.</returns>
        public byte[] GetHashBytes(string valueToHash)
        {
            if (valueToHash == null)
            {
                throw new ArgumentNullException("valueToHash");
            }

            using (var valueMemoryStream = new MemoryStream(Algorithms.GetBytes(valueToHash)))
            using (HashAlgorithm algorithm = this.Algorithm)
            {
                return algorithm.ComputeHash(valueMemoryStream);
            }
        }

        /// <summary>
        /// Securely determines whether a base64 encoded computed hash is equal to a base64 encoded stored hash.
        /// </summary>
        /// <param name="computedHash">The computed hash.</param>
        /// <param name="storedHash">The stored hash.</param>
        /// <returns>Whether the computed hash is equal to the stored hash.</returns>
        public static bool SecureHashEquals(string computedHash, string storedHash)
        {
            return SecureHashEquals(Convert.FromBase64String(computedHash), Convert.FromBase64String(storedHash));
        }

        /// <summary>
        /// Gets the base-64 encoded hash of a specified byte collection.
        /// </summary>
        /// <param name="valueToHash">The value to be hashed.</param>
        /// <returns>The base-64 encoded hash.</returns>
        public string GetHash(byte[] valueToHash)
        {
            return Convert.ToBase64String(this.GetHashBytes(valueToHash));
        }

        /// <summary>
        /// Gets the bytes of the hash of a set of bytes.
        /// </summary>
        /// <param name="valueToHash">The value to be hashed.</param>
        /// <returns>The bytes of the hash.</returns>
        public byte[] GetHashBytes(byte[] valueToHash)
        {
            using (HashAlgorithm algorithm = this.Algorithm)
            {
                return algorithm.ComputeHash(valueToHash);
            }
        }

        /// <summary>
        /// Securely determines whether computed hash and a stored hashed are equal.
        /// </summary>
        /// <param name="computedHash">The computed hash.</param>
        /// <param name="storedHash">The stored hash.</param>
        /// <returns>Whether the computed hash and the stored hashed are equal.</returns>
        public static bool SecureHashEquals(byte[] computedHash, byte[] storedHash)
        {
            // NOTE: every byte is compared instead of using Array.Equals, as Array.Equals terminates prematurely and this would introduce a timing attack
            // https://www.owasp.org/index.php/Testing_for_Insecure_Randomness_%28OTG-CRYPST-003%29#Timing_Response
            if (computedHash.Length != storedHash.Length)
            {
                return false;
            }

            byte diff = 0;
            for (uint i = 0; i < computedHash.Length; ++i)
            {
                diff |= (byte)(computedHash[i] ^ storedHash[i]);
            }

            return diff == 0;
        }
    }
}
