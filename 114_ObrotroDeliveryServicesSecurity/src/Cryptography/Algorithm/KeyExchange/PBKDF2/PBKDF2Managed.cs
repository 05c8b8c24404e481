using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.PBKDF2
{
    /// <summary>
    /// CLR based implementation for secret derivative functions that implements PBKDF2.
    /// </summary>
    public class PBKDF2Managed : BCryptKeyDerivation
    {
        /// <summary>
        /// Stores the hash size.
        /// </summary>
        private readonly int BlockSize;

        /// <summary>
        /// Stores the current block index.
        /// </summary>
        private uint BlockIndex;

        /// <summary>
        /// Stores a value indicating whether the class has been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="PBKDF2Managed" /> class.
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <param name="salt">The salt.</param>
        /// <param name="algorithm">The <see cref="HMAC"/> algorithm to use, or null for HMAC-SHA256.</param>
        /// <param name="iterations">The number of iterations.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "We are using the enlist pattern and have to ensure the reference is set correctly."), SuppressMessage("Microsoft.Performance", "CA1804", Justification = "We are using the enlist pattern and have to ensure the reference is set correctly.")]
        public PBKDF2Managed(byte[] secret, byte[] salt, HMAC algorithm, int iterations = 10000)
        {
            if (secret == null || secret.Length == 0)
            {
                throw new ArgumentNullException("secret");
            }

            if (salt == null || salt.Length == 0)
            {
                throw new ArgumentNullException("salt");
            }

            disposed = algorithm != null;
            Algorithm = algorithm ?? new global::Security.Cryptography.HMACSHA256Cng();
            Secret = secret;
            Salt = salt;
            IterationCount = iterations;
            BlockSize = Algorithm.HashSize / 8;
        }

        /// <summary>
        /// Gets the <see cref="HMAC" /> algorithm.
        /// </summary>
        public HMAC Algorithm { get; private set; }

        /// <summary>
        /// Gets the salt.
        /// </summary>
        public byte[] Salt { get; private set; }

        /// <summary>
        /// Gets the number of iterations.
        /// </summary>
        public int IterationCount { get; private set; }

        /// <summary>
        /// Retrieves the specified number of couple of pseudo-random bytes.
        /// </summary>
        /// <param name="cb">The number of bytes to retrieve.</param>
        /// <returns>Returns a array of bytes.</returns>
        public override byte[] GetBytes(int cb)
        {
            byte[] outputBytes = new byte[cb];
            // The block counter restarts at 1 on every call, so repeated calls with the same cb
            // return the same bytes rather than continuing the stream.
            BlockIndex = 1;
            Algorithm.Key = Secret;
            int i = 0;
            while (i < cb)
            {
                int remaining = cb - i;
                byte[] extractedBytes = ComputeNextBytes();
                // Whole blocks are copied while more than one block's worth remains. The last
                // block is truncated: for example, cb = 40 with 32-byte blocks copies 32 bytes and
                // then 8.
                if (remaining > BlockSize)
                {
                    Buffer.BlockCopy(extractedBytes, 0, outputBytes, i, BlockSize);
                    i += BlockSize;
                }
                else
                {
                    Buffer.BlockCopy(extractedBytes, 0, outputBytes, i, remaining);
                    return outputBytes;
                }
            }
            return outputBytes;
        }

        /// <summary>
        /// Resets the <see cref="PBKDF2Managed"/>.
        /// </summary>
        public override void Reset()
        {
            // nothing to do
        }

        /// <summary>Releases the unmanaged resources used by <see cref="PBKDF2Managed"/> and optionally releases the managed resources.</summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "wasInUse", Justification = "We are using the enlist pattern and have to ensure the reference is set correctly.")]
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            lock (this)
            {
                if (disposing)
                {
                    Algorithm?.Dispose();
                }

                disposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Computes the next block of byte string.
        /// </summary>
        /// <returns>Returns the next derived block.</returns>
        private byte[] ComputeNextBytes()
        {
            // The first iteration hashes salt || INT(BlockIndex), using the four counter bytes
            // from GetBytesFromUnsignedInt.
            byte[] salt = new byte[Salt.Length + 4];
            Buffer.BlockCopy(Salt, 0, salt, 0, Salt.Length);
            Buffer.BlockCopy(GetBytesFromUnsignedInt(BlockIndex), 0, salt, Salt.Length, 4);
            byte[] u = Algorithm.ComputeHash(salt);
            byte[] result = u;
            // Iterations 2 to IterationCount each hash the previous U and XOR it into the result.
            // An IterationCount of 1 or less leaves the result as U1.
            for (int i = 2; i <= IterationCount; ++i)
            {
                u = Algorithm.ComputeHash(u, 0, u.Length);
                for (int j = 0; j < BlockSize; j++)
                {
                    result[j] = (byte)(result[j] ^ u[j]);
                }
            }
            // The counter is checked before it is incremented, so the 32-bit block index cannot
            // wrap to zero. Reaching the limit throws.
            if (BlockIndex == UInt32.MaxValue)
            {
                throw new InvalidOperationException();
            }
            BlockIndex++;
            return result;
        }
    }
}
