/*
 * Builds a SignatureDescription that pairs an RSA key with PKCS#1 signature formatting and a
 * digest chosen by the caller. The constructor fixes all four algorithm names. The two factory
 * methods then return a formatter or deformatter bound to a given key and to that digest.
 */
using System;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    public class RSAPKCS1SHASignatureDescription : SignatureDescription
    {
        /// <summary>
        /// digestAlgorithm must be a name that the PKCS#1 formatter can resolve, such as the full
        /// type name of a SHA provider. Null and empty strings both raise ArgumentNullException.
        /// </summary>
        public RSAPKCS1SHASignatureDescription(string digestAlgorithm)
        {
            if (string.IsNullOrEmpty(digestAlgorithm))
            {
                throw new ArgumentNullException("digestAlgorithm");
            }

            // These are type names, not instances. DigestAlgorithm is also the value
            // CreateFormatter and CreateDeformatter pass to SetHashAlgorithm.
            this.KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            this.DigestAlgorithm = digestAlgorithm;
            this.FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            this.DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;

            // The check keeps the four trace lines from being written unless verbose tracing is
            // on.
            if (Diagnostics.Trace.Tracer.TraceVerbose)
            {
                Diagnostics.Trace.Tracer.WriteVerbose("RSAPKCS1SHASignatureDescription:");
                Diagnostics.Trace.Tracer.WriteVerbose("\tKey Algorithm: {0}", this.KeyAlgorithm);
                Diagnostics.Trace.Tracer.WriteVerbose("\tDigest Algorithm: {0}", this.DigestAlgorithm);
                Diagnostics.Trace.Tracer.WriteVerbose("\tFormatter Algorithm: {0}", this.FormatterAlgorithm);
                Diagnostics.Trace.Tracer.WriteVerbose("\tDeformatter Algorithm: {0}", this.DeformatterAlgorithm);
            }
        }

        /// <summary>
        /// Builds a new verifier for the given key on every call, so callers never share a
        /// deformatter.
        /// </summary>
        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter();
            deformatter.SetHashAlgorithm(this.DigestAlgorithm);
            deformatter.SetKey(key);
            return deformatter;
        }

        /// <summary>
        /// Signing counterpart of CreateDeformatter. The key needs its private part before the
        /// returned formatter's CreateSignature can succeed.
        /// </summary>
        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            RSAPKCS1SignatureFormatter formatter = new RSAPKCS1SignatureFormatter();
            formatter.SetHashAlgorithm(DigestAlgorithm);
            formatter.SetKey(key);
            return formatter;
        }
    }
}
