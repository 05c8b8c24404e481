/*
 * Carries out a PNA password change in order. It checks that both the explicit-logic policy and
 * the local configuration allow changes. It authenticates the user with the old password and
 * requires the password to be in an expired state. It then asks the explicit logic to change it
 * and marshals a change-password response as XML. Every rejection throws a
 * PnaAuthenticationException whose message is one of the error-id constants below, and the
 * controller sends that id to the client. Unexpected exceptions are logged and replaced by the
 * generic CharlotteError id, while PnaAuthenticationExceptions pass through unchanged.
 * Configuration is taken from the service locator when the object is constructed.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    using System;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.ServiceLocator;
    using ChangePasswordResult = Obrotro.DeliveryServices.Authentication.Explicit.Interfaces.ChangePasswordResult;

    /// <summary>
    /// Performs authentication.
    /// </summary>
    public class PnaAuthenticationLogic
    {
        /// <summary>
        /// These strings are sent to the client as error ids, so changing a value changes the
        /// protocol output. CharlotteError is the catch-all id, used for unexpected failures and
        /// for requests that could not be bound.
        /// </summary>
        public const string CharlotteError = "CharlotteErrorOther";
        public const string CharlotteErrorCredentialsExpired = "CharlotteErrorCredentialsExpired";
        public const string CharlotteErrorAccountLockedOut = "CharlotteErrorAccountLockedOut";
        public const string CharlotteErrorAccountDisabled = "CharlotteErrorAccountDisabled";
        public const string CharlotteErrorInvalidLogonHours = "CharlotteErrorInvalidLogonHours";
        public const string CharlotteErrorCredentialsMustChange = "CharlotteErrorCredentialsMustChange";
        public const string CharlotteErrorBadCredentials = "CharlotteErrorBadCredentials";

        /// <summary>
        /// OperationFailed also covers a change that policy forbids and a password that has not
        /// expired.
        /// </summary>
        public const string ChangePasswordErrorOperationFailed = "ChangePasswordErrorOperationFailed";          // misc error
        public const string ChangePasswordErrorNewPasswordInvalid = "ChangePasswordErrorNewPasswordInvalid";    // new password error
        public const string ChangePasswordErrorOldPasswordInvalid = "ChangePasswordErrorOldPasswordInvalid";    // old password error

        /// <summary>
        /// static tracer.
        /// </summary>
        private static readonly Tracer tracer = TraceHelper.Tracer;

        // pna authentication configuration
        private readonly PnaAuthenticationSection authenticationConfiguration;

        // provides access to account/password management functionality
        private readonly IExplicit explicitLogic;

        /// <summary>
        /// Initializes a new instance of the <see cref="PnaAuthenticationLogic"/> class.
        /// </summary>
        /// <param name="explicitAuthLogic">
        /// The explicit logic.
        /// </param>
        public PnaAuthenticationLogic(IExplicit explicitAuthLogic)
        {
            // Fails fast on a missing dependency. The controller turns this into a bare 500.
            if (explicitAuthLogic == null) { throw new ArgumentNullException("explicitAuthLogic"); }
            this.explicitLogic = explicitAuthLogic;
            // Resolved from the container, where the startup module registers a factory that
            // parses the configuration section. A missing or invalid section therefore surfaces
            // here as an exception.
            this.authenticationConfiguration = ServiceLocation.GetInstance<PnaAuthenticationSection>();
        }


        #region public functions

        /// <summary>
        /// Handles changing a password.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        /// <returns>
        /// The change password response xml.
        /// </returns>
        public string ChangePassword(AdminProtocol.TRequestChangePassword request)
        {
            // This check sits before the try block. Its OperationFailed exception, or any
            // exception the check itself raises, reaches the controller without being logged or
            // replaced by CharlotteError here.
            if (!this.IsChangePasswordAllowed())
            {
                tracer.WriteError("PnaAuthenticationLogic: change password disallowed");
                throw new PnaAuthenticationException(PnaAuthenticationLogic.ChangePasswordErrorOperationFailed);
            }

            try
            {
                tracer.WriteInformation("PnaAuthenticationLogic: change password allowed");
                string response = this.ChangeUserPassword(request);
                return response;
            }
            catch (PnaAuthenticationException)
            {
                // Rethrowing keeps the specific error id; without this clause the general catch
                // below would replace it with CharlotteError.
                throw;
            }
            catch (Exception except)
            {
                // Everything else is logged and mapped to CharlotteError. This includes a
                // NullReferenceException from a request with no Domain element.
                tracer.WriteError("PnaAuthenticationLogic: change password Exception {0}", except);
                LogHelper.ChangePasswordError(except);
                throw new PnaAuthenticationException(CharlotteError);
            }
        }

        #endregion

        #region private functions

        private string ChangeUserPassword(AdminProtocol.TRequestChangePassword cpRequest)
        {
            tracer.WriteInformation("PnaAuthenticationLogic: parsing change password request");

            // Authenticates with the old password from the request. The domain is read from the
            // request's nested Domain element.
            AuthenticationResult authenticationResult = explicitLogic.Authenticate(
                cpRequest.UserName,
                cpRequest.Domain.Domain,
                cpRequest.OldPassword);

            // Guarded, so the formatting and the IsSuccess call run only when verbose tracing is
            // on. A null UserInfo is printed as "?".
            if (tracer.TraceVerbose)
                tracer.WriteVerbose("PnaAuthenticationLogic: Authenticate response status: {0}, isSuccess: {1}, password expired: {2}",
                    authenticationResult.AuthenticationStatus,
                    authenticationResult.IsSuccess(),
                    authenticationResult.UserInfo != null ? authenticationResult.UserInfo.PasswordExpired.ToString() : "?");

            // FailedChangeExpiredSecret counts as success here and goes on to the expiry check.
            // Other failures map to specific ids; for example, FailedAccountLockedOut throws
            // CharlotteErrorAccountLockedOut.
            if (!IsAuthenticateSuccess(authenticationResult))
            {
                tracer.WriteError("PnaAuthenticationLogic: change password credentials invalid");

                switch (authenticationResult.AuthenticationStatus)
                {
                    case AuthenticationStatus.FailedAccountExpired:
                        throw new PnaAuthenticationException(CharlotteErrorCredentialsExpired);

                    case AuthenticationStatus.FailedAccountLockedOut:
                        throw new PnaAuthenticationException(CharlotteErrorAccountLockedOut);

                    case AuthenticationStatus.FailedAccountDisabled:
                        throw new PnaAuthenticationException(CharlotteErrorAccountDisabled);

                    case AuthenticationStatus.FailedOutsideLoginHours:
                        throw new PnaAuthenticationException(CharlotteErrorInvalidLogonHours);

                    case AuthenticationStatus.FailedChangeExpiredSecret:
                        throw new PnaAuthenticationException(CharlotteErrorCredentialsMustChange);

                    // Any failure status not listed above is reported as bad credentials.
                    default:
                        throw new PnaAuthenticationException(CharlotteErrorBadCredentials);
                }
            }

            tracer.WriteVerbose("PnaAuthenticationLogic: change password access token valid");
            // Even after authentication succeeds, the change goes ahead only when the status is
            // FailedChangeExpiredSecret or FailedSecretExpired. A password that has not expired is
            // refused with OperationFailed.
            if (!IsPasswordExpired(authenticationResult))
            {
                tracer.WriteError("PnaAuthenticationLogic: change password credentials not expired");
                throw new PnaAuthenticationException(ChangePasswordErrorOperationFailed);
            }

            // The old password passed to ChangeExpiredPassword is taken from the UserInfo the
            // authentication returned, not from the request, so UserInfo must be non-null here.
            tracer.WriteInformation("PnaAuthenticationLogic: attempting change password");
            // change the expired password
            ChangePasswordResult changePasswordResult = this.explicitLogic.ChangeExpiredPassword(
                authenticationResult.UserInfo.Password,
                cpRequest.NewPassword);

            tracer.WriteVerbose("Change password status: {0}, isSuccess: {1}",
                changePasswordResult.ChangePasswordStatus, changePasswordResult.IsSuccess());

            // Returns the response XML on success; any other outcome is turned into an exception.
            return GetResponseXml(changePasswordResult);
        }

        /// <summary>
        /// On failure, OldInvalid maps to the old-password id. Complexity, too-recent and history
        /// rejections map to the new-password id. Every other failure status falls through to
        /// OperationFailed.
        /// </summary>
        private static string GetResponseXml(ChangePasswordResult passwordResult)
        {
            tracer.WriteInformation("PnaAuthenticationLogic: change password result {0}",
                Enum.GetName( typeof (ChangePasswordStatus), passwordResult.ChangePasswordStatus));

            if (!passwordResult.IsSuccess())
            {
                switch (passwordResult.ChangePasswordStatus)
                {
                    case ChangePasswordStatus.OldInvalid:
                        throw new PnaAuthenticationException(ChangePasswordErrorOldPasswordInvalid);

                    case ChangePasswordStatus.NewInvalidPasswordComplexity:
                    case ChangePasswordStatus.NewInvalidTooRecent:
                    case ChangePasswordStatus.NewInvalidPasswordHistory:
                        throw new PnaAuthenticationException(ChangePasswordErrorNewPasswordInvalid);
                }
                throw new PnaAuthenticationException(ChangePasswordErrorOperationFailed);
            }

            string response = GetChangePasswordResponseXml();
            return response;
        }

        /// <summary>
        /// No properties are set on the response message before it is marshalled, so its message
        /// type alone tells the client the change succeeded.
        /// </summary>
        private static string GetChangePasswordResponseXml()
        {
            AdminProtocol.TResponseChangePassword response = new AdminProtocol.TResponseChangePassword();
            AdminProtocol.AdminProtocolMarshaller marshaller
                = new AdminProtocol.AdminProtocolMarshaller(4, 2);
            string xmlResponse = marshaller.MarshallMessageUTF8(response, null);
            return xmlResponse;
        }

        /// <summary>
        /// Both conditions must hold: the explicit policy is ExpiredOnly or Always, and
        /// ChangePasswordEnabled is true in the section. For example, Always with the setting
        /// disabled gives false.
        /// </summary>
        private bool IsChangePasswordAllowed()
        {
            AllowPasswordChangeValue explicitPasswordPolicy = this.explicitLogic.Settings.AllowUserPasswordChange;
            bool enabled = this.authenticationConfiguration.ChangePasswordEnabled;
            tracer.WriteVerbose("PnaAuthenticationLogic: change password enabled {0} (explicitPasswordPolicy: {1})",  enabled, explicitPasswordPolicy);

            return ((explicitPasswordPolicy == AllowPasswordChangeValue.ExpiredOnly ||
                     explicitPasswordPolicy == AllowPasswordChangeValue.Always) && enabled);

        }

        /// <summary>
        /// Used only to decide whether to throw. A FailedChangeExpiredSecret result passes here and
        /// then also passes IsPasswordExpired.
        /// </summary>
        private static bool IsAuthenticateSuccess(AuthenticationResult result)
        {
            // A result that requires a password reset is treated as a successful match,
            // otherwise the expired password could never be changed.
            return (result.IsSuccess() || AuthenticationStatus.FailedChangeExpiredSecret == result.AuthenticationStatus);
        }

        /// <summary>
        /// Accepts exactly the two expired-password statuses. Any other status, including a plain
        /// success, returns false.
        /// </summary>
        private static bool IsPasswordExpired(AuthenticationResult result)
        {
            // The authenticationResult has to come back with a PasswordResetRequired or a PasswordExpired as its result code
            return ((AuthenticationStatus.FailedChangeExpiredSecret == result.AuthenticationStatus) || (AuthenticationStatus.FailedSecretExpired == result.AuthenticationStatus));
        }

        #endregion
    }
}
