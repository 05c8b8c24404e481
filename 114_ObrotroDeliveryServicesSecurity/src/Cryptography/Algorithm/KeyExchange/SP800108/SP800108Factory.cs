using System;

namespace Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.SP800108
{
    /// <summary>
    /// Factory class for creating CNG or Managed SP800-108 Key Derivation Algorithms.
    /// </summary>
    public class SP800108Factory
    {
        /// <summary>
        /// Creates a new instance of the <see cref="BCryptKeyDerivation"/> class.
        /// </summary>
        /// <param name="label">Label, or more general a binding of the secret to a particular purpose.</param>
        /// <param name="context">The context.</param>
        /// <param name="secret">The secret.</param>
        /// <returns>Returns a new <see cref="BCryptKeyDerivation"/>implementation.</returns>
        public static BCryptKeyDerivation Create(string label, string context, byte[] secret)
        {
            // The string label is converted with the shared GetBytesFromString. The managed and
            // native paths therefore receive identical label bytes, which they must do to produce
            // the same key.
            return Create(BCryptKeyDerivation.GetBytesFromString(label), context, secret);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="BCryptKeyDerivation"/> class.
        /// </summary>
        /// <param name="label">Label, or more general a binding of the secret to a particular purpose.</param>
        /// <param name="context">The context.</param>
        /// <param name="secret">The secret.</param>
        /// <returns>Returns a new <see cref="BCryptKeyDerivation"/>implementation.</returns>
        public static BCryptKeyDerivation Create(byte[] label, string context, byte[] secret)
        {
            // Validation happens here, before the choice between implementations, so callers see
            // the same exceptions whichever class is picked.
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

            // The native class is chosen when the provider is supported; otherwise the managed
            // fallback is used with its default HMAC. Both implement BCryptKeyDerivation.
            return !BCryptKeyDerivation.IsSupported() ? new SP800108Managed(label, context, secret) : (BCryptKeyDerivation)new SP800108Cng(label, context, secret);
        }
    }
}
