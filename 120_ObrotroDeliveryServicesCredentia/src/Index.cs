namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    using System;
    using System.Linq;
    using static Security.Cryptography.Algorithms;

    /// <summary>Used when storing or retreiving a WalletEntry</summary>
    public class Index
    {
        /// <summary>
        /// Computed once from the bytes at construction, so the bytes must not change afterwards.
        /// </summary>
        private readonly int hashCode;
        private readonly byte[] innerIndex;

        /// <summary>
        /// Index length in bytes. AES 256 requires a 256-bit (32 byte) key;
        /// the full entropy of the key is defined by the key size. Hence, an
        /// Index should have the same length as key with enough random bits.
        /// Leaving some extra random bits should not hurt because they will
        /// be hashed. 64 bytes is a safe bet.
        /// </summary>
        public static readonly int IndexLength = 64;

        /// <summary>Instantiates an Index with a random value</summary>
        public Index()
        {
            this.innerIndex = GenerateIndex();
            this.hashCode = GenerateHashCode();
        }

        /// <summary>Instantiates an Index using an existing byte array index</summary>
        /// <param name="index">Value of the Index</param>
        public Index(byte[] index)
        {
            if (index == null)
            {
                throw new ArgumentNullException("index");
            }

            // A private copy, so later changes to the caller's array cannot change this index or
            // break its cached hash.
            this.innerIndex = index.CloneArrary();
            this.hashCode = GenerateHashCode();
        }

        /// <summary>
        /// Gets the inner Value of the index
        /// </summary>
        public virtual byte[] InnerIndex
        {
            get
            {
                // This is the stored array, not a copy. Changing it would make Equals disagree
                // with the cached hash code.
                return this.innerIndex;
            }
        }

        /// <summary>Compares two Indexes for equality</summary>
        /// <param name="obj">Index to compare</param>
        /// <returns>True, if both objects have equal values; False otherwise</returns>
        public override bool Equals(object obj)
        {
            var index = obj as Index;
            // Anything that is not an Index, including null, is unequal. So are indexes of
            // different lengths.
            if (index == null || index.innerIndex.Length != this.innerIndex.Length)
            {
                return false;
            }
            // Equal only if every byte matches at the same position.
            return !this.innerIndex.Where((t, i) => t != index.innerIndex[i]).Any();
        }

        /// <summary>Returns the HashCode of the Index</summary>
        /// <returns>Hashcode</returns>
        public override int GetHashCode()
        {
            return this.hashCode;
        }

        /// <summary>Represents the Index as a string</summary>
        /// <returns>index represented as a string</returns>
        public override string ToString()
        {
            // Hex pairs joined by hyphens, so a 64-byte index gives 191 characters.
            return BitConverter.ToString(this.innerIndex);
        }

        private int GenerateHashCode()
        {
            // Arithmetic wraps on overflow by default. Example: bytes {1, 2} give (0*31+1)*31+2 =
            // 33.
            return this.innerIndex.Aggregate(0, (current, b) => current * 31 + b);
        }

        private static byte[] GenerateIndex()
        {
            return RandomNumberGenerator.GetRandomBytes(IndexLength, false);
        }
    }
}
