using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.SP800108
{
    /// <summary>
    /// Specifies SP800 based object to provide parameters for <see cref="BCryptKeyDerivation.DeriveKey(SafeHandleWithBuffer,byte[],int)"/>.
    /// </summary>
    public class SP800108KeyDerivationDescription : KeyDerivationDescription
    {
        /// <summary>
        /// Stores the label.
        /// </summary>
        private readonly byte[] Label;

        /// <summary>
        /// Stores the context.
        /// </summary>
        private readonly string Context;

        /// <summary>
        /// Stores the hash algorithm.
        /// </summary>
        private readonly string HashAlgorithm;

        /// <summary>
        /// Initializes a new instance of the <see cref="SP800108KeyDerivationDescription" /> class.
        /// </summary>
        /// <param name="label">Label, or more general a binding of the secret to a particular purpose.</param>
        /// <param name="context">The context.</param>
        /// <param name="hashAlgorithm">The algorithm.</param>
        public SP800108KeyDerivationDescription(byte[] label, string context, string hashAlgorithm = KeyExchangeAPI.AlgorithmName.BCRYPT_SHA256_ALGORITHM) : base(KeyExchangeAPI.AlgorithmName.BCRYPT_SP800108_CTR_HMAC_ALGORITHM)
        {
            // Empty values are rejected here too, so an empty label or context never reaches the
            // native buffers as a zero-length entry.
            if (label == null || label.Length == 0)
            {
                throw new ArgumentNullException("label");
            }
            if (String.IsNullOrEmpty(context))
            {
                throw new ArgumentNullException("context");
            }
            if (String.IsNullOrEmpty(hashAlgorithm))
            {
                throw new ArgumentNullException("hashAlgorithm");
            }

            Label = label;
            Context = context;
            HashAlgorithm = hashAlgorithm;
            // The buffers are built at the end of the constructor, after all three fields are set,
            // because GetBufferDescriptions reads them. Moving this call earlier would serialize
            // null fields.
            GenerateBuffer();
        }

        /// <summary>
        /// Gets a buffer description for the key derivation.
        /// </summary>
        /// <returns>Returns a description for the key derivation.</returns>
        protected override BufferDesc[] GetBufferDescriptions()
        {
            // The label is passed as raw bytes, while the context and the hash name go through
            // GetBytesFromString. This mirrors the managed class, which uses the same conversion
            // for the context. Changing the conversion on one side alone makes the native and
            // managed outputs differ.
            return new[]
            {
                new BufferDesc { BufferType = KeyExchangeAPI.BCryptBufferType.KDF_LABEL, Data = Label },
                new BufferDesc { BufferType = KeyExchangeAPI.BCryptBufferType.KDF_CONTEXT, Data = BCryptKeyDerivation.GetBytesFromString(Context) },
                new BufferDesc { BufferType = KeyExchangeAPI.BCryptBufferType.KDF_HASH_ALGORITHM, Data = BCryptKeyDerivation.GetBytesFromString(HashAlgorithm) },
            };
        }
    }
}
