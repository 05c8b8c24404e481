using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.SP800108
{
    /// <summary>
    /// CLR based implementation for secret derivative functions that implements SP800-108.
    /// </summary>
    public class SP800108Managed : BCryptKeyDerivation
    {
        /// <summary>
        /// Stores the Separator byte value.
        /// </summary>
        private static readonly byte[] Seperator = new byte[1];

        /// <summary>
        /// Stores a value indicating whether the class has been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="SP800108Managed" /> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="context">The context.</param>
        /// <param name="secret">The secret.</param>
        /// <param name="algorithm">The <see cref="HMAC"/> algorithm to use.</param>
        [SuppressMessage("Microsoft.Naming", "CA1720", Justification = "The class accepts unmanaged parameters."), SuppressMessage("Microsoft.Performance", "CA1804", Justification = "We are using the enlist pattern and have to ensure the reference is set correctly.")]
        public SP800108Managed(byte[] label, string context, byte[] secret, HMAC algorithm = null)
        {
            if (label == null || label.Length == 0)
            {
                throw new ArgumentNullException("label");
            }

            if (String.IsNullOrEmpty(context))
            {
                throw new ArgumentNullException("context");
            }

            if (secret == null || secret.Length == 0)
            {
                throw new ArgumentNullException("secret");
            }

            // This flag is set when the caller supplies an HMAC. Dispose checks it first and
            // returns early, so an HMAC passed in by the caller is never disposed here. Only the
            // default instance created on the next line is disposed.
            disposed = algorithm != null;
            Algorithm = algorithm ?? new global::Security.Cryptography.HMACSHA256Cng();
            Label = label;
            Context = GetBytesFromString(context);
            Secret = secret;
            // The HMAC key is set once, here, and GetBytes never resets it. The same key is then
            // used for every block.
            Algorithm.Key = Secret;
        }

        /// <summary>
        /// Gets the <see cref="HMAC" /> algorithm.
        /// </summary>
        public HMAC Algorithm { get; private set; }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public byte[] Label { get; private set; }

        /// <summary>
        /// Gets the context.
        /// </summary>
        public byte[] Context { get; private set; }

        /// <summary>
        /// Retrieves the specified number of couple of pseudo-random bytes.
        /// </summary>
        /// <param name="cb">The number of bytes to retrieve.</param>
        /// <returns>Returns a array of bytes.</returns>
        public override byte[] GetBytes(int cb)
        {
            byte[] output = new byte[cb];
            // This is the HMAC output length in bytes: 32 for HMAC-SHA256.
            int hashSize = Algorithm.HashSize >> 3;
            int n = cb / hashSize + 1;
            uint i = 1;
            uint len = (uint)cb;
            while (i <= n)
            {
                // Each block is HMAC(secret, counter || label || 0x00 || context || L). The
                // counter i starts at 1, and L is the requested output length in bits. For
                // example, cb = 64 gives L = 512 and blocks i = 1 and 2.
                byte[] hmac = Algorithm.ComputeHash(GetBytesFromUnsignedInt(i).Concat(Label).Concat(Seperator).Concat(Context).Concat(GetBytesFromUnsignedInt((uint)cb << 3)).ToArray());
                // The final block is truncated to the bytes still needed, tracked in len. For
                // example, cb = 40 with a 32-byte hash copies 32 bytes and then 8.
                Buffer.BlockCopy(hmac, 0, output, (int)(i - 1) * hashSize, len < (uint)hashSize ? (int)len : hashSize);
                i += 1;
                len -= (uint)hashSize;
            }
            return output;
        }

        /// <summary>
        /// Resets the <see cref="SP800108Managed"/>.
        /// </summary>
        public override void Reset()
        {
            // nothing to do
        }

        /// <summary>Releases the unmanaged resources used by <see cref="SP800108Managed"/> and optionally releases the managed resources.</summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "wasInUse", Justification = "We are using the enlist pattern and have to ensure the reference is set correctly.")]
        protected override void Dispose(bool disposing)
        {
            // The early return also applies when the caller supplied the HMAC; see the
            // constructor.
            if (disposed)
            {
                return;
            }

            // The lock makes the disposing flag and the HMAC disposal happen together, so one
            // thread cannot dispose the HMAC while another sets the flag.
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
    }
}
