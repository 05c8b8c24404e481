using Obrotro.DeliveryServices.ResourcesCommon.Models.Properties;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    /// <summary>
    /// Provides localised messages for IcaFileSigning
    /// </summary>
    public static class IcaFileSigningLocaliser
    {
        /// <summary>
        /// CertificateIdIsNullOrEmpty error
        /// </summary>
        public static string CertificateIdIsNullOrEmpty()
        {
            // Messages are looked up with Resources.Culture. When that is null, the lookup uses
            // the thread's current UI culture.
            return Resources.IcaFileSigning_CertificateIdIsNullOrEmpty;
        }

        /// <summary>
        /// hashAlgorithm is null error
        /// </summary>
        public static string HashAlgorithmIsNullOrEmpty()
        {
            return Resources.IcaFileSigning_HashAlgorithmIsNullOrEmpty;
        }

        /// <summary>
        /// hashAlgorithm is invalid error
        /// </summary>
        /// <param name="hashAlgorithm">The hashAlgorithm messed up.</param>
        public static string HashAlgorithmIsInvalid(string hashAlgorithm)
        {
            // The argument fills placeholder {0}. For example, "foo" gives: Hash algorithm 'foo'
            // is not a valid hash algorithm.
            return string.Format(Resources.IcaFileSigning_HashAlgorithmIsInvalid, hashAlgorithm);
        }

        /// <summary>
        /// CertificateIdIsInvalid error
        /// </summary>
        /// <param name="certificateId">The certificateId.</param>
        public static string CertificateIdIsInvalid(string certificateId)
        {
            // The parser writes the same text to the trace and to the exception, so this wording
            // appears in both.
            return string.Format(Resources.IcaFileSigning_CertificateIdIsInvalid, certificateId);
        }

        /// <summary>
        /// NoPrivateKeyFoundForCertificate error
        /// </summary>
        /// <param name="certificateId">The certificateId.</param>
        public static string NoPrivateKeyFoundForCertificate(string certificateId)
        {
            return string.Format(Resources.IcaFileSigning_NoPrivateKeyFoundForCertificate, certificateId);
        }

        /// <summary>
        /// CertificateIsExpired error
        /// </summary>
        /// <param name="certificateId">The certificateId.</param>
        public static string CertificateIsExpired(string certificateId)
        {
            return string.Format(Resources.IcaFileSigning_CertificateIsExpired, certificateId);
        }

        /// <summary>
        /// CertificateCannotBeUsedForSigning error
        /// </summary>
        /// <param name="certificateId">The certificateId.</param>
        public static string CertificateCannotBeUsedForSigning(string certificateId)
        {
            return string.Format(Resources.IcaFileSigning_CertificateCannotBeUsedForSigning, certificateId);
        }

        /// <summary>
        /// IcaFileHasNotBeenSigned message
        /// </summary>
        public static string IcaFileHasNotBeenSigned()
        {
            // Used only in the signer's catch block, where the tracer prints it together with the
            // exception.
            return Resources.IcaFileSigning_IcaFileHasNotBeenSigned;
        }
    }
}
