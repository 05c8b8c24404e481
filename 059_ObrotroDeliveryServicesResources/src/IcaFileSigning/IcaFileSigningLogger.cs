/*
 * Static helpers that log ICA file signing problems. Each public method pairs a fixed event id
 * under category 3000 with a message from IcaFileSigningLocaliser. Ids 1 to 7 are written as
 * errors and id 8 as a warning. Both paths go through Logger.LogMessage.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    [LoggingConstantsClass]
    public static class IcaFileSigningLogger
    {
        /// <summary>
        /// The LoggingCategory attribute names this category "IcaFileSigning"; every message here
        /// is logged under it.
        /// </summary>
        [LoggingCategory("IcaFileSigning")] internal const short Category = 3000;

        /// <summary>
        /// Event ids run 1 to 8 with one id per message; adding a message needs a new id within
        /// this category.
        /// </summary>
        internal const short CertificateIdIsNullOrEmpty = 1;
        internal const short HashAlgorithmIsNullOrEmpty = 2;
        internal const short HashAlgorithmIsInvalid = 3;
        internal const short CertificateIdIsInvalid = 4;
        internal const short NoPrivateKeyFoundForCertificate = 5;
        internal const short CertificateIsExpired = 6;
        internal const short CertificateCannotBeUsedForSigning = 7;
        internal const short IcaFileHasNotBeenSigned = 8;

        public static void LogCertificateIdIsNullOrEmptyError()
        {
            LogError(CertificateIdIsNullOrEmpty, IcaFileSigningLocaliser.CertificateIdIsNullOrEmpty());
        }

        public static void LogHashAlgorithmIsNullOrEmptyError()
        {
            LogError(HashAlgorithmIsNullOrEmpty, IcaFileSigningLocaliser.HashAlgorithmIsNullOrEmpty());
        }

        /// <summary>
        /// The rejected value is handed to the localiser so it can appear in the message text.
        /// </summary>
        public static void LogHashAlgorithmIsInvalidError(string hashAlgorithm)
        {
            LogError(HashAlgorithmIsInvalid, IcaFileSigningLocaliser.HashAlgorithmIsInvalid(hashAlgorithm));
        }

        public static void LogCertificateIdIsInvalidError(string certificateId)
        {
            LogError(CertificateIdIsInvalid, IcaFileSigningLocaliser.CertificateIdIsInvalid(certificateId));
        }

        public static void LogNoPrivateKeyFoundForCertificateError(string certificateId)
        {
            LogError(NoPrivateKeyFoundForCertificate,
                IcaFileSigningLocaliser.NoPrivateKeyFoundForCertificate(certificateId));
        }

        public static void LogCertificateIsExpiredError(string certificateId)
        {
            LogError(CertificateIsExpired, IcaFileSigningLocaliser.CertificateIsExpired(certificateId));
        }

        public static void LogCertificateCannotBeUsedForSigningError(string certificateId)
        {
            LogError(CertificateCannotBeUsedForSigning,
                IcaFileSigningLocaliser.CertificateCannotBeUsedForSigning(certificateId));
        }

        /// <summary>
        /// The only warning here; every other public helper goes through LogError.
        /// </summary>
        public static void LogIcaFileHasNotBeenSigned()
        {
            LogWarning(IcaFileHasNotBeenSigned, IcaFileSigningLocaliser.IcaFileHasNotBeenSigned());
        }

        /// <summary>
        /// The null fourth argument is passed unchanged to Logger.LogMessage by both private
        /// helpers.
        /// </summary>
        private static void LogError(short id, string message)
        {
            Logger.LogMessage(id, Category, MessageType.Error, null, message);
        }

        private static void LogWarning(short id, string message)
        {
            Logger.LogMessage(id, Category, MessageType.Warning, null, message);
        }
    }
}
