using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Private.Properties {
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class SslSdkWrapperResources {
        #region Private Fields

        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        #endregion

        internal SslSdkWrapperResources() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    ResourceManager manager = new ResourceManager("Private.Properties.SslSdkWrapperResources", typeof(SslSdkWrapperResources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AUTHENTICATION_EXCEPTION {
            get {
                return ResourceManager.GetString("AUTHENTICATION_EXCEPTION", resourceCulture);
            }
        }

        public static string CERTIFICATE_EXPIRED {
            get {
                return ResourceManager.GetString("CERTIFICATE_EXPIRED", resourceCulture);
            }
        }

        public static string CERTIFICATE_NOT_TRUSTED {
            get {
                return ResourceManager.GetString("CERTIFICATE_NOT_TRUSTED", resourceCulture);
            }
        }

        public static string CERTIFICATE_NOT_YET_VALID {
            get {
                return ResourceManager.GetString("CERTIFICATE_NOT_YET_VALID", resourceCulture);
            }
        }

        public static string CHAIN_LENGTH_EXCEEDED {
            get {
                return ResourceManager.GetString("CHAIN_LENGTH_EXCEEDED", resourceCulture);
            }
        }

        public static string CRL_DATE {
            get {
                return ResourceManager.GetString("CRL_DATE", resourceCulture);
            }
        }

        public static string CRL_SIGNATURE {
            get {
                return ResourceManager.GetString("CRL_SIGNATURE", resourceCulture);
            }
        }

        public static string CRYPTOGRAPHY_EXCEPTION {
            get {
                return ResourceManager.GetString("CRYPTOGRAPHY_EXCEPTION", resourceCulture);
            }
        }

        public static string GENERAL_ERROR {
            get {
                return ResourceManager.GetString("GENERAL_ERROR", resourceCulture);
            }
        }

        public static string INCORRECT_COMMONNAME {
            get {
                return ResourceManager.GetString("INCORRECT_COMMONNAME", resourceCulture);
            }
        }

        public static string INITIALISATION_ERROR {
            get {
                return ResourceManager.GetString("INITIALISATION_ERROR", resourceCulture);
            }
        }

        public static string INSUFFICIENT_CRYPTOGRAPHY {
            get {
                return ResourceManager.GetString("INSUFFICIENT_CRYPTOGRAPHY", resourceCulture);
            }
        }

        public static string internal_noLocalisedMessage {
            get {
                return ResourceManager.GetString("internal.noLocalisedMessage", resourceCulture);
            }
        }

        public static string internal_unknownError {
            get {
                return ResourceManager.GetString("internal.unknownError", resourceCulture);
            }
        }

        public static string KEYLENGTH_TOO_SHORT {
            get {
                return ResourceManager.GetString("KEYLENGTH_TOO_SHORT", resourceCulture);
            }
        }

        public static string NO_CRL {
            get {
                return ResourceManager.GetString("NO_CRL", resourceCulture);
            }
        }

        public static string NO_CRL_NO_DP {
            get {
                return ResourceManager.GetString("NO_CRL_NO_DP", resourceCulture);
            }
        }

        public static string REVOKED {
            get {
                return ResourceManager.GetString("REVOKED", resourceCulture);
            }
        }

        public static string socks5Exception_failed {
            get {
                return ResourceManager.GetString("socks5Exception.failed", resourceCulture);
            }
        }

        public static string socks5Exception_redirection {
            get {
                return ResourceManager.GetString("socks5Exception.redirection", resourceCulture);
            }
        }

        public static string socks5Exception_redirectionPolicy {
            get {
                return ResourceManager.GetString("socks5Exception.redirectionPolicy", resourceCulture);
            }
        }

        public static string SSL_CERTIFICATE_ENCODING_ERROR {
            get {
                return ResourceManager.GetString("SSL_CERTIFICATE_ENCODING_ERROR", resourceCulture);
            }
        }

        public static string SSL_PROTOCOL_EXCEPTION_CIPHER_SUITES {
            get {
                return ResourceManager.GetString("SSL_PROTOCOL_EXCEPTION_CIPHER_SUITES", resourceCulture);
            }
        }

        public static string SSL_PROTOCOL_EXCEPTION_PROTOCOL_VERSION_REFUSED {
            get {
                return ResourceManager.GetString("SSL_PROTOCOL_EXCEPTION_PROTOCOL_VERSION_REFUSED", resourceCulture);
            }
        }

        public static string SSL_STATUS_SUCCESS {
            get {
                return ResourceManager.GetString("SSL_STATUS_SUCCESS", resourceCulture);
            }
        }

        public static string UNKNOWN_CERTIFICATE_ERROR {
            get {
                return ResourceManager.GetString("UNKNOWN_CERTIFICATE_ERROR", resourceCulture);
            }
        }

        public static string UNRECOGNISED_CRITICAL_EXTENSION {
            get {
                return ResourceManager.GetString("UNRECOGNISED_CRITICAL_EXTENSION", resourceCulture);
            }
        }

        public static string UNRECOGNISED_CRL_EXTENSION {
            get {
                return ResourceManager.GetString("UNRECOGNISED_CRL_EXTENSION", resourceCulture);
            }
        }

        public static string UNSUITABLE_BASIC_CONSTRAINTS {
            get {
                return ResourceManager.GetString("UNSUITABLE_BASIC_CONSTRAINTS", resourceCulture);
            }
        }

        public static string UNSUITABLE_ENHANCED_KEY {
            get {
                return ResourceManager.GetString("UNSUITABLE_ENHANCED_KEY", resourceCulture);
            }
        }

        public static string UNSUITABLE_KEY_USAGE_CRL {
            get {
                return ResourceManager.GetString("UNSUITABLE_KEY_USAGE_CRL", resourceCulture);
            }
        }

        public static string UNSUITABLE_KEY_USAGE_EXTENSION {
            get {
                return ResourceManager.GetString("UNSUITABLE_KEY_USAGE_EXTENSION", resourceCulture);
            }
        }

        public static string UNSUITABLE_NETSCAPE_EXTENSION {
            get {
                return ResourceManager.GetString("UNSUITABLE_NETSCAPE_EXTENSION", resourceCulture);
            }
        }

        public static string UNSUITABLE_PATH_LENGTH {
            get {
                return ResourceManager.GetString("UNSUITABLE_PATH_LENGTH", resourceCulture);
            }
        }
    }
}
