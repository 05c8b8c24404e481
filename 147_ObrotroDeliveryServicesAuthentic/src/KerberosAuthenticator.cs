namespace Obrotro.DeliveryServices.Authentication.Kerberos
{
    using System;
    using System.Globalization;
    using System.Security.Cryptography.X509Certificates;
    using System.Web;

    using Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Native;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Properties;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.StoreFront.Model.WindowsServices.Domain;

    /// <summary>
    /// The Kerberos authenticator provides methods for Kerberos authentications
    /// that use S4U2Self extension.  Instances of this class are of lightweight nature,
    /// we recommend that they are preferrably not cached but rather constructed per
    /// usage.
    /// </summary>
    public class KerberosAuthenticator : IKerberosAuthenticator
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the KerberosAuthenticator class
        /// </summary>
        /// <param name="kerberosSettings">
        /// The kerberos delegation configuration settings.  If not specified,
        /// default settings will be used
        /// </param>
        /// <param name="authenticationSettings">
        /// The authentication settings from StoreService configuration settings.  If not specified,
        /// default settings will be used
        /// </param>
        public KerberosAuthenticator(KerberosSettings kerberosSettings = null, AuthenticationSettings authenticationSettings = null)
        {
            // Without supplied settings, a fresh KerberosSettings with no domain hint is used.
            this.Settings = kerberosSettings ??
                            new KerberosSettings
                                {
                                    DomainHint = null
                                };

            // The shared default authentication settings decide whether failure detail is hidden.
            this.AuthenticationSettings = authenticationSettings ?? AuthenticationSettingsConfigurationParser.DefaultAuthenticationSettings;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets settings used for Kerberos authentication.
        /// </summary>
        public KerberosSettings Settings { get; private set; }

        /// <summary>
        /// Gets settings used for managing authentication. 
        /// </summary>
        public AuthenticationSettings AuthenticationSettings { get; private set; }

        #endregion

        /// <summary>
        /// Name of the HTTP response header meant to carry an authentication failure reason.
        /// </summary>
        public static readonly string AuthenticationFailureHeaderName = "X-Obrotro-AuthFailureReason";

        /// <summary>
        /// Performs Kerberos authentication for a UPN using S4U2Self extension.
        /// </summary>
        /// <param name="userPrincipalName">User principal name of the principal for which the authentication is done.</param>
        /// <param name="clientRealm">The realm of the client machine</param>
        /// <returns>The result of the authentication</returns>
        public AuthenticationResult Authenticate(
            string userPrincipalName,
            string clientRealm = null)
        {
            // Empty strings are rejected as well as null, so both surface as ArgumentNullException
            // before any LSA work is done.
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentNullException("userPrincipalName");
            }

            // Only the client realm is traced, never the UPN itself.
            KerberosTracer.Tracer.WriteInformation("Attempting Kerberos authentication with a UPN, and client realm: {0}", clientRealm ?? "<null>");
            var result = Authenticator.Authenticate(userPrincipalName, clientRealm);
            return this.SecureAuthenticationResult(result);
        }

        /// <summary>
        /// Performs Kerberos authentication for a certificate using S4U2Self extension.
        /// </summary>
        /// <param name="userCertificate">Certificate of the user for which the authentication is done.</param>
        /// <param name="accountName">The sAMAccountName of a trust account to use for authentication</param>
        /// <param name="domainHint">The FQDN of the domain of the trust account</param>
        /// <returns>The result of the authentication</returns>
        public AuthenticationResult Authenticate(
            X509Certificate2 userCertificate,
            string domainHint = null,
            string accountName = null)
        {
            if (userCertificate == null)
            {
                throw new ArgumentNullException("userCertificate");
            }

            KerberosTracer.Tracer.WriteInformation("Attempting Kerberos authentication with a certificate, and domain hint: {0}", domainHint ?? "<null>");
            var result = Authenticator.Authenticate(userCertificate, domainHint, accountName);
            return this.SecureAuthenticationResult(result);
        }

        /// <summary>
        /// Performs Kerberos authentication for a certificate using S4U2Self extension.
        /// </summary>
        /// <param name="userCertificate">Certificate of the user for which the authentication is done.</param>
        /// <param name="accountName">The sAMAccountName of a trust account to use for authentication</param>
        /// <param name="domainHint">The FQDN of the domain of the trust account</param>
        /// <returns>The result of the authentication</returns>
        public AuthenticationResult Authenticate(
            HttpClientCertificate userCertificate,
            string domainHint = null,
            string accountName = null)
        {
            // A certificate object whose Certificate bytes are null is treated the same as a
            // missing certificate.
            if ((userCertificate == null) || (userCertificate.Certificate == null))
            {
                throw new ArgumentNullException("userCertificate");
            }

            KerberosTracer.Tracer.WriteInformation("Attempting Kerberos authentication with a certificate, and domain hint: {0}", domainHint ?? "<null>");
            // The raw client certificate bytes are wrapped in a new X509Certificate2 for the
            // native logon.
            var result = Authenticator.Authenticate(new X509Certificate2(userCertificate.Certificate), domainHint);
            return this.SecureAuthenticationResult(result);
        }

        /// <summary>
        /// Returns a localized string for an authentication error status.
        /// </summary>
        /// <param name="status">
        /// The authentication status to retrieve.
        /// </param>
        /// <param name="culture">
        /// The culture to use when returning error messages.  Null means CurrentUICulture will be used.
        /// </param>
        /// <returns>
        /// The localized error string, or null if the status is not a failure
        /// </returns>
        public static string GetLocalizedError(AuthenticationStatus status, CultureInfo culture)
        {
            // A null culture falls back to the UI culture of the calling thread, not to
            // Resources.Culture.
            culture = culture ?? CultureInfo.CurrentUICulture;

            switch (status)
            {
                case AuthenticationStatus.Success:
                    return null;
                case AuthenticationStatus.Failed:
                case AuthenticationStatus.FailedMissingDomain:
                case AuthenticationStatus.FailedInvalidDomain:
                case AuthenticationStatus.FailedBlankUsername:
                case AuthenticationStatus.FailedInvalidCredentialFormat:
                case AuthenticationStatus.FailedChangeExpiredSecret:
                case AuthenticationStatus.FailedSecretExpired:
                case AuthenticationStatus.FailedAccountExpired:
                case AuthenticationStatus.FailedAccountDisabled:
                case AuthenticationStatus.FailedPasswordComplexity:
                case AuthenticationStatus.FailedWrongWorkstation:
                case AuthenticationStatus.FailedOutsideLoginHours:
                case AuthenticationStatus.FailedSmartcardRequired:
                case AuthenticationStatus.FailedNotLicensed:
                case AuthenticationStatus.FailedAccountLockedOut:
                    // The enum member name is both the resource key and the message prefix. For
                    // example, FailedAccountDisabled gives "FailedAccountDisabled:" followed by
                    // the localized text. Renaming an enum member therefore needs a matching
                    // resource entry.
                    string resourceKey = Enum.GetName(typeof(AuthenticationStatus), status);
                    return string.Format("{0}:{1}", resourceKey, Resources.ResourceManager.GetString(resourceKey, culture));
                default:
                    // Values that lie numerically between Success and Failed count as non-failures
                    // and get no message. Any other value not listed gets the generic
                    // UnknownFailure text.
                    if (status > AuthenticationStatus.Success && status < AuthenticationStatus.Failed)
                    {
                        return null;
                    }

                    return string.Format("UnknownFailure:{0}", Resources.ResourceManager.GetString("UnknownFailure", culture));
            }
        }

        #region Private methods

        /// <summary>
        /// If appropriate, sanitize the AuthenticationResult to prevent
        /// account retrieval attacks.
        /// </summary>
        /// <param name="result">The authentication result to sanitize.</param>
        /// <returns>The sanitized authentication result.</returns>
        private AuthenticationResult SecureAuthenticationResult(AuthenticationResult result)
        {
            // Success passes through unchanged. Failures keep their detailed status only while
            // HideAccountErrors is off.
            if ((result.AuthenticationStatus == AuthenticationStatus.Success) ||
                (!AuthenticationSettings.HideAccountErrors))
            {
                return result;
            }

            // Change all failures to 'Failed', as to prevent account harvesting.
            result.AuthenticationStatus = AuthenticationStatus.Failed;
            return result;
        }

        #endregion
    }
}
