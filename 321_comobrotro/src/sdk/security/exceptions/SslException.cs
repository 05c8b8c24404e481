/*
 * Wraps a non-null exception from the SSL layer as an IOException and builds its localised message
 * once, at construction. The message is chosen from the inner exception's type. For
 * ObrotroException it also depends on the error number and the positional insert values, which are
 * passed to SslLocaliser. The result is cached, and ToString and getMessage return it. Inserts are
 * read through GetInsertString and GetInsert, which turn missing or wrongly typed entries into
 * empty strings or default values instead of throwing. StackTrace adds the inner exception's trace
 * after a "Caused by: " prefix.
 */
namespace com.obrotro.sdk.security.exceptions
{
    using com.obrotro.sslsdk.dotnet;
    using System;
    using System.IO;
    using System.Security.Authentication;
    using System.Security.Cryptography;

    public class SslException : IOException
    {
        private const string CausePrefix = "Caused by: ";
        /// <summary>
        /// Held privately. The base constructor is called without it, so Exception.InnerException
        /// stays null.
        /// </summary>
        private readonly Exception innerException;
        private readonly string localisedMessage;

        public SslException(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            this.innerException = exception;
            // Computed eagerly and stored in a readonly field, so getLocalizedMessage never
            // recomputes it.
            this.localisedMessage = GetLocalisedMessage(exception);
        }

        public string getLocalizedMessage()
        {
            return this.localisedMessage;
        }


        private static string GetLocalisedMessage(Exception innerException)
        {
            // Checks run in order: ObrotroException first, for its code-specific texts.
            // AuthenticationException and CryptographicException then pass their own Message to
            // the localiser. Any other type gets the general message.
            if (innerException is ObrotroException)
            {
                return GetLocalisedMessage((ObrotroException)innerException);
            }
            if (innerException is AuthenticationException)
            {
                return SslLocaliser.GetAuthenticationExceptionMessage(innerException.Message);
            }
            if (innerException is CryptographicException)
            {
                return SslLocaliser.GetCryptographyExceptionMessage(innerException.Message);
            }
            return SslLocaliser.GetGeneralErrorMessage();
        }

        private static string GetLocalisedMessage(ObrotroException ce)
        {
            // Each case reads inserts by position. For example, SSLK_ERR_CERTIFICATE_EXPIRED with
            // inserts ["cn", t1, t2] calls GetCertificateHasExpired("cn", t1, t2), and a
            // non-DateTime in slot 1 becomes default(DateTime). Codes not listed here fall through
            // to the general message.
            switch (ce.ExceptionNumber)
            {
                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_UNRECOGNISED_CRITICAL_EXTENSION:
                    return SslLocaliser.GetCertificateUnrecognisedCriticalExtension(GetInsertString(ce, 0), GetInsertString(ce, 1));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_ENCODING_ERROR:
                    return SslLocaliser.GetCertificateEncodingError();

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_UNSUITABLE_ENHANCED_KEY:
                    return SslLocaliser.GetCertificateUnsuitableEnhancedKey(GetInsertString(ce, 0));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_KEYLENGTH_TOO_SHORT:
                    return SslLocaliser.GetCertificateKeyLengthTooShort(GetInsertString(ce, 0), GetInsertString(ce, 1));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_UNSUITABLE_KEY_USAGEEXTENSION:
                    return SslLocaliser.GetCertificateUnsuitableKeyUsageExtension(GetInsertString(ce, 0));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_UNSUITABLE_BASIC_CONSTRAINTS:
                    return SslLocaliser.GetCertificateUnsuitableUsageBasicConstraints(GetInsertString(ce, 0));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_CHAIN_LENGTH_EXCEEDED:
                    return SslLocaliser.GetCertificateChainLengthExceeded(GetInsertString(ce, 0), GetInsertString(ce, 1));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_UNSUITABLE_NETSCAPEEXTENSION:
                    return SslLocaliser.GetCertificateUnsuitableNetscapeExtension(GetInsertString(ce, 0));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_UNSUITABLE_PATH_LENGTH:
                    return SslLocaliser.GetCertificateUnsuitablePathLength(GetInsertString(ce, 0), GetInsertString(ce, 1));

                case ObrotroException.ErrorCode.SSLK_ERR_PROTOCOL_NO_CIPHERSUITES:
                    return SslLocaliser.GetProtocolExceptionCipherSuites(GetInsertString(ce, 0));

                case ObrotroException.ErrorCode.SSLK_ERR_PROTOCOL_VERSION_REFUSED:
                    return SslLocaliser.GetProtocolVersionRefused(GetInsertString(ce, 0));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_INCORRECT_COMMON_NAME:
                    return SslLocaliser.GetIncorrectCommonName(GetInsertString(ce, 0), GetInsertString(ce, 1));

                case ObrotroException.ErrorCode.SSLK_SUCCESS:
                    return SslLocaliser.GetSslSuccess();

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_NOTYETVALID:
                    return SslLocaliser.GetCertificateNotYetValid(GetInsertString(ce, 0), GetInsert<DateTime>(ce, 1), GetInsert<DateTime>(ce, 2));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_EXPIRED:
                    return SslLocaliser.GetCertificateHasExpired(GetInsertString(ce, 0), GetInsert<DateTime>(ce, 1), GetInsert<DateTime>(ce, 2));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_REVOKED:
                    // The fourth insert is read as object, so any value is accepted. A null
                    // element or a short array yields null.
                    return SslLocaliser.GetCertificateHasBeenRevoked(GetInsertString(ce, 0), GetInsertString(ce, 1), GetInsert<DateTime>(ce, 2), GetInsert<object>(ce, 3));

                case ObrotroException.ErrorCode.SSLK_ERR_CERTIFICATE_NOT_TRUSTED:
                    return SslLocaliser.GetCertificateNotTrusted(GetInsertString(ce, 0));
            }
            return SslLocaliser.GetGeneralErrorMessage();
        }

        public override string ToString()
        {
            return getLocalizedMessage();
        }

        public string getMessage()
        {
            return getLocalizedMessage();
        }

        public override string StackTrace
        {
            get
            {
                // Unlike Socks5Exception, the cause trace is always added, because the constructor
                // rejects a null inner exception. If the inner exception was never thrown, its
                // trace is null and only the prefix is added.
                return (base.StackTrace + CausePrefix + this.innerException.StackTrace);
            }
        }

        private static string GetInsertString(ObrotroException exception, int index)
        {
            object[] inserts = exception.Inserts;
            // A null array, an index past the end or a null element all give an empty string. For
            // example, index 1 on a one-element array returns "".
            if (((inserts != null) && (inserts.Length > index)) && (inserts[index] != null))
            {
                return inserts[index].ToString();
            }
            return string.Empty;
        }

        private static T GetInsert<T>(ObrotroException exception, int index)
        {
            object[] inserts = exception.Inserts;
            // The is T test also rejects null elements. A missing or mistyped DateTime insert
            // therefore becomes default(DateTime), and a missing object insert becomes null.
            if ((inserts != null) && ((inserts.Length > index) && (inserts[index] is T)))
            {
                return (T)inserts[index];
            }
            return default(T);
        }
    }
}
