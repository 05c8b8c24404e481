using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Certificate.Diagnostics
{
    [LoggingConstantsClass]
    public class LogHelper
    {
        #region Constants

        [LoggingCategory("Certificate Authentication")]
        public static readonly short CertificateAuthenticationCategory = 1020;
        public static short AuthenticationSucceededInformationCode = 1;
        public static short AuthenticationFailedInformationCode = 2;

        #endregion

        #region Helper Methods

        /// <summary>
        /// Audits an authentication failure for a user attempting to logon using Certificate Authentication.
        /// </summary>
        /// <param name="certificateSubject">Certificate subject specified by the user.</param>
        /// <param name="result">AuthenticationResult with additional details for the failure.</param>
        public static void LogAuthenticationFailed(string certificateSubject, AuthenticationResult result)
        {
            // A null subject is shown as "<Unknown>" so the audit line is always written.
            string displayedSubject = certificateSubject ?? "<Unknown>";
            // A null result is audited as a plain failure rather than throwing.
            AuthenticationStatus status = (result == null) ? AuthenticationStatus.Failed : result.AuthenticationStatus;

            TraceHelper.Tracer.WriteError("Certificate Authentication failed for certificate subject {0} with error {1}", displayedSubject, status);

            // The failure is recorded with the failure code and the localized format, which takes
            // the subject then the status.
            Logger.LogMessage(AuthenticationFailedInformationCode, CertificateAuthenticationCategory, MessageType.Success, null,
                string.Format(Resources.AuthenticationFailedFormat, displayedSubject, status));
        }

        /// <summary>
        /// Audits a successful authentication of a user using Certificate Authentication.
        /// </summary>
        /// <param name="userInfo">Authenticated user info that identifies this user.</param>
        public static void LogAuthenticationSucceeded(UserInfo userInfo)
        {
            // A null user info is audited as "<Unknown>" instead of throwing.
            string username = (userInfo != null) ? userInfo.UserIdentity : "<Unknown>";

            TraceHelper.Tracer.WriteInformation("Certificate Authentication succeeded for username: {0}", username);

            // The format takes one argument, the username.
            Logger.LogMessage(AuthenticationSucceededInformationCode, CertificateAuthenticationCategory, MessageType.Success, null,
                string.Format(Resources.AuthenticationSucceededFormat, username));
        }

        #endregion
    }
}
