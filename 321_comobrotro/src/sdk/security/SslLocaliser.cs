/*
 * Builds user-facing text for SSL and certificate failures. Each method takes a message template
 * from SslSdkWrapperResources and, when it has parameters, fills the template with string.Format.
 * Arguments fill the template's {0}, {1} and later slots in parameter order. A template therefore
 * must not use more slots than its method passes, or string.Format throws FormatException. The
 * class holds no state, and each method is a single lookup.
 */
using System;
using Private.Properties;

namespace com.obrotro.sdk.security
{
    public static class SslLocaliser
    {
        /// <summary>
        /// The nested exception's text goes into slot {0}; a null nestedMessage is formatted as an
        /// empty string.
        /// </summary>
        public static string GetAuthenticationExceptionMessage(string nestedMessage)
        {
            return string.Format(SslSdkWrapperResources.AUTHENTICATION_EXCEPTION, nestedMessage);
        }
        public static string GetCryptographyExceptionMessage(string nestedMessage)
        {
            return string.Format(SslSdkWrapperResources.CRYPTOGRAPHY_EXCEPTION, nestedMessage);
        }
        /// <summary>
        /// Returns the template without formatting, so any braces in it appear literally;
        /// GetSslGeneralError returns the same resource string.
        /// </summary>
        public static string GetGeneralErrorMessage()
        {
            return SslSdkWrapperResources.GENERAL_ERROR;
        }
        public static string GetCertificateUnrecognisedCriticalExtension(string certificate, string extension)
        {
            return string.Format(SslSdkWrapperResources.UNRECOGNISED_CRITICAL_EXTENSION, certificate, extension);
        }
        /// <summary>
        /// Even with no arguments the template still runs through string.Format, so doubled braces
        /// such as {{ collapse to one and any {0} slot throws FormatException.
        /// </summary>
        public static string GetCertificateEncodingError()
        {
            return string.Format(SslSdkWrapperResources.SSL_CERTIFICATE_ENCODING_ERROR);
        }
        public static string GetCertificateUnsuitableEnhancedKey(string certificate)
        {
            return string.Format(SslSdkWrapperResources.UNSUITABLE_ENHANCED_KEY, certificate);
        }
        public static string GetCertificateUnsuitableKeyUsageExtension(string certificate)
        {
            return string.Format(SslSdkWrapperResources.UNSUITABLE_KEY_USAGE_EXTENSION, certificate);
        }
        public static string GetCertificateUnsuitableUsageBasicConstraints(string certificate)
        {
            return string.Format(SslSdkWrapperResources.UNSUITABLE_BASIC_CONSTRAINTS, certificate);
        }
        /// <summary>
        /// length arrives already as text, so the caller decides how the number is written; for
        /// example "CN=a" and "3" fill slots {0} and {1}.
        /// </summary>
        public static string GetCertificateChainLengthExceeded(string certificate, string length)
        {
            return string.Format(SslSdkWrapperResources.CHAIN_LENGTH_EXCEEDED, certificate, length);
        }
        public static string GetCertificateKeyLengthTooShort(string certificate, string length)
        {
            return string.Format(SslSdkWrapperResources.KEYLENGTH_TOO_SHORT, certificate, length);
        }
        public static string GetCertificateUnsuitableNetscapeExtension(string certificate)
        {
            return string.Format(SslSdkWrapperResources.UNSUITABLE_NETSCAPE_EXTENSION, certificate);
        }
        public static string GetCertificateUnsuitablePathLength(string certificate, string length)
        {
            return string.Format(SslSdkWrapperResources.UNSUITABLE_PATH_LENGTH, certificate, length);
        }
        public static string GetProtocolExceptionCipherSuites(string protocol)
        {
            return string.Format(SslSdkWrapperResources.SSL_PROTOCOL_EXCEPTION_CIPHER_SUITES, protocol);
        }
        public static string GetProtocolVersionRefused(string protocol)
        {
            return string.Format(SslSdkWrapperResources.SSL_PROTOCOL_EXCEPTION_PROTOCOL_VERSION_REFUSED, protocol);
        }
        public static string GetIncorrectCommonName(string certificateCommonName, string connectionCommonName)
        {
            return string.Format(SslSdkWrapperResources.INCORRECT_COMMONNAME, certificateCommonName, connectionCommonName);
        }
        public static string GetIncorrectCommonName()
        {
            return string.Format(SslSdkWrapperResources.SSL_STATUS_SUCCESS);
        }

        /// <summary>
        /// No format provider is given, so the dates are written with the current culture's default
        /// DateTime pattern; validFrom fills {1} and validTo fills {2}.
        /// </summary>
        public static string GetCertificateNotYetValid(string certificate, DateTime validFrom, DateTime validTo)
        {
            return string.Format(SslSdkWrapperResources.CERTIFICATE_NOT_YET_VALID, certificate, validFrom, validTo);
        }

        public static string GetCertificateHasExpired(string certificate, DateTime validFrom, DateTime validTo)
        {
            return string.Format(SslSdkWrapperResources.CERTIFICATE_EXPIRED, certificate, validFrom, validTo);
        }

        /// <summary>
        /// data is written through its ToString at slot {3}, after the revoker at {1} and the
        /// revocation date at {2}.
        /// </summary>
        public static string GetCertificateHasBeenRevoked(string certificate, string revoker, DateTime revocationDate, Object data)
        {
            return string.Format(SslSdkWrapperResources.REVOKED, certificate, revoker, revocationDate, data);
        }

        public static string GetCertificateNotTrusted(string untrustedIssuer)
        {
            return string.Format(SslSdkWrapperResources.CERTIFICATE_NOT_TRUSTED, untrustedIssuer);
        }

        /// <summary>
        /// Returns the success text without formatting, like GetGeneralErrorMessage.
        /// </summary>
        public static string GetSslSuccess()
        {
            return SslSdkWrapperResources.SSL_STATUS_SUCCESS;
        }

        public static string GetSslGeneralError()
        {
            return SslSdkWrapperResources.GENERAL_ERROR;
        }
    }
}
