using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.SP800108
{
    /// <summary>
    /// Platform CNG wrapper class that encapsulates access to a CNG secret derivation function that implements SP800-108.
    /// </summary>
    public class SP800108Cng : BCryptKeyDerivation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SP800108Cng" /> class.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="context">The context.</param>
        /// <param name="secret">The secret.</param>
        public SP800108Cng(byte[] label, string context, byte[] secret)
        {
            // The native check runs before the arguments are validated. On a system without the
            // native provider this throws NotSupportedException even for invalid arguments.
            // SP800108Factory avoids reaching this point by choosing the managed class in that
            // case.
            if (!IsSupported())
            {
                throw new NotSupportedException();
            }

            // A null or empty label is rejected with ArgumentNullException in both cases, not
            // ArgumentException. The context and the secret follow the same rule.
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

            Label = label;
            Context = context;
            Secret = secret;
        }

        /// <summary>
        /// Gets <see cref="KeyDerivationDescription"/>
        /// that encapsulates the attributes for this <see cref="SP800108Cng"/> derived key material.
        /// </summary>
        /// <returns>Returns a <see cref="SP800108KeyDerivationDescription"/>.</returns>
        protected override KeyDerivationDescription GetKeyDerivationDescription()
        {
            // The hash is fixed to SHA-256. A new description is built on each call, so the label
            // and context are read at derivation time, not at construction.
            return new SP800108KeyDerivationDescription(Label, Context, KeyExchangeAPI.AlgorithmName.BCRYPT_SHA256_ALGORITHM);
        }

        /// <summary>
        /// Gets the Label.
        /// </summary>
        public byte[] Label { get; private set; }

        /// <summary>
        /// Gets the Context.
        /// </summary>
        public string Context { get; private set; }
    }
}
