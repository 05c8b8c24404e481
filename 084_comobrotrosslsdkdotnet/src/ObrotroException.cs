using System;
using System.Linq;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// An SSL SDK failure identified by its error code, with the positional inserts (names, dates,
    /// limits) that a localised message is built from.
    /// </summary>
    public class ObrotroException : Exception
    {
        /// <summary>
        /// SDK error codes. The verification code and the localisation code of one failure are
        /// the same value under two names.
        /// </summary>
        public enum ErrorCode
        {
            SSLK_SUCCESS = 0,
            SSLK_ERR_CERTIFICATE_NOT_TRUSTED,
            SSLK_ERR_CERTIFICATE_EXPIRED,
            SSLK_ERR_CERTIFICATE_NOTYETVALID,
            SSLK_ERR_CERTIFICATE_REVOKED,
            SSLK_ERR_CERTIFICATE_INCORRECT_COMMON_NAME,
            SSLK_ERR_CERTIFICATE_UNSUITABLE_BASIC_CONSTRAINTS,
            SSLK_ERR_CERTIFICATE_UNSUITABLE_PATH_LENGTH,
            SSLK_ERR_CERTIFICATE_UNSUITABLE_KEY_USAGEEXTENSION,
            SSLK_ERR_CERTIFICATE_UNSUITABLE_ENHANCED_KEY,
            SSLK_ERR_CERTIFICATE_KEYLENGTH_TOO_SHORT,
            SSLK_ERR_CERTIFICATE_UNSUITABLE_NETSCAPEEXTENSION,
            SSLK_ERR_CERTIFICATE_UNRECOGNISED_CRITICAL_EXTENSION,
            SSLK_ERR_CERTIFICATE_CHAIN_LENGTH_EXCEEDED,
            SSLK_ERR_CERTIFICATE_ENCODING_ERROR,
            SSLK_ERR_PROTOCOL_NO_CIPHERSUITES,
            SSLK_ERR_PROTOCOL_VERSION_REFUSED,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_CERTIFICATE_POLICIES,
            SSL_CERTIFICATE_VERIFY_WRONG_CERTIFICATE,

            SSL_STATUS_SUCCESS = SSLK_SUCCESS,
            SSL_STATUS_X509ERR_UNABLE_TO_GET_ISSUER_CERT_LOCALLY = SSLK_ERR_CERTIFICATE_NOT_TRUSTED,
            SSL_STATUS_X509ERR_CERT_HAS_EXPIRED = SSLK_ERR_CERTIFICATE_EXPIRED,
            SSL_STATUS_X509ERR_CERT_NOT_YET_VALID = SSLK_ERR_CERTIFICATE_NOTYETVALID,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_REVOKED = SSLK_ERR_CERTIFICATE_REVOKED,
            SSL_STATUS_INVALID_COMMON_NAME = SSLK_ERR_CERTIFICATE_INCORRECT_COMMON_NAME,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_BASIC_CONSTRAINTS = SSLK_ERR_CERTIFICATE_UNSUITABLE_BASIC_CONSTRAINTS,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_PATH_LENGTH = SSLK_ERR_CERTIFICATE_UNSUITABLE_PATH_LENGTH,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_KEY_USAGE = SSLK_ERR_CERTIFICATE_UNSUITABLE_KEY_USAGEEXTENSION,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_ENHANCED_KEY_USAGE = SSLK_ERR_CERTIFICATE_UNSUITABLE_ENHANCED_KEY,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_KEY_LENGTH = SSLK_ERR_CERTIFICATE_KEYLENGTH_TOO_SHORT,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_NETSCAPE = SSLK_ERR_CERTIFICATE_UNSUITABLE_NETSCAPEEXTENSION,
            SSL_CERTIFICATE_VERIFY_UNKNOWN_CRITICAL_EXTENSION = SSLK_ERR_CERTIFICATE_UNRECOGNISED_CRITICAL_EXTENSION,
            SSL_CERTIFICATE_VERIFY_EXCEPTION_USAGE_CHAIN_LENGTH = SSLK_ERR_CERTIFICATE_CHAIN_LENGTH_EXCEEDED
        }

        public ObrotroException(ErrorCode exceptionNumber, params object[] inserts)
            : base(exceptionNumber + (inserts.Length == 0 ? "" : ": " + string.Join(", ", inserts.Select(i => Convert.ToString(i)))))
        {
            ExceptionNumber = exceptionNumber;
            Inserts = inserts;
        }

        public ErrorCode ExceptionNumber { get; }

        public object[] Inserts { get; }
    }

    /// <summary>
    /// A certificate failed verification.
    /// </summary>
    public class ObrotroCertificateException : ObrotroException
    {
        public ObrotroCertificateException(ErrorCode exceptionNumber, params object[] inserts)
            : base(exceptionNumber, inserts)
        {
        }
    }
}
