using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Explicit.Delegated.Server.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Explicit.Delegated.Server.Diagnostics
{
    /// <summary>
    /// Contains all log semantics for delegated authentication
    /// </summary>
    [Localizable(false)]
    [LoggingConstantsClass]
    public class ExplicitLogger
    {
        /// <summary>
        /// Log something about an authentication attempt
        /// </summary>
        /// <param name="userInfo">credentials for the user being authenticate</param>
        /// <param name="obtainExpiryInformation">If set we should obtain expiry information even at the cost of speed</param>
        /// <param name="result">The result from ADJNet's perspective of the authentication attempt</param>
        public static void AuthenticationAttempt(UserInfo userInfo, bool obtainExpiryInformation, AuthenticationResult result)
        {
            // Successful results carry no error-code suffix in the event log text. Failed ones
            // append the formatted WindowsErrorCode.
            string winError = result.IsSuccess()
                ? string.Empty
                : string.Format(Resources.WindowsErrorCodeFormat, result.WindowsErrorCode);

            // The trace line reports error 0 on success whatever WindowsErrorCode holds. A null
            // result throws here, because result is never null-checked.
            ExplicitTracer.Tracer.WriteInformation(
                string.Format("An authentication attempt was made for user: {0} resulting in: {1} (Windows Error: {2})",
                userInfo == null ? "<unknown>" : userInfo.Username,
                result.AuthenticationStatus, result.IsSuccess() ? 0 : result.WindowsErrorCode));

            // Which event log format is used depends on whether expiry data was asked for and
            // whether it came back, giving three message shapes.
            if (obtainExpiryInformation)
            {
                if (result.PasswordInfo != null && result.PasswordInfo.PasswordExpiryWarning != null)
                {
                    ExplicitTracer.Tracer.WriteInformation(string.Format("Expiry information was requested: Password Warning Required: true, days until expiry {0}, expiry time {1}", result.PasswordInfo.PasswordExpiryWarning.DaysUntilExpiry, result.PasswordInfo.PasswordExpiryWarning.ExpiryTime));
                    Logger.LogMessage(
                        AuthenticationAttemptInformationCode,
                        DelegatedExplicitCategory,
                        MessageType.Information,
                        null, string.Format(
                            Resources.AuthenticationAttemptExpiryInfoFormat,
                            userInfo == null ? Resources.Unknown : userInfo.Username,
                            result.AuthenticationStatus,
                            winError,
                            result.PasswordInfo.PasswordExpiryWarning.DaysUntilExpiry,
                            result.PasswordInfo.PasswordExpiryWarning.ExpiryTime));
                }
                else
                {
                    // Missing expiry data is a trace warning but is still written to the event log
                    // as Information under the same code.
                    ExplicitTracer.Tracer.WriteWarning("Expiry information was requested, but none was returned");
                    Logger.LogMessage(
                        AuthenticationAttemptInformationCode,
                        DelegatedExplicitCategory,
                        MessageType.Information,
                        null, string.Format(
                            Resources.AuthenticationAttemptNoExpiryInfoWhenExpectedFormat,
                            userInfo == null ? Resources.Unknown : userInfo.Username,
                            result.AuthenticationStatus,
                            winError));
                }
            }
            else
            {
                Logger.LogMessage(
                    AuthenticationAttemptInformationCode,
                    DelegatedExplicitCategory,
                    MessageType.Information,
                    null, string.Format(
                        Resources.AuthenticationAttemptNoExpiryInfoFormat,
                        userInfo == null ? Resources.Unknown : userInfo.Username,
                        result.AuthenticationStatus, winError));
            }
        }

        /// <summary>
        /// Log something about an unlock account attempt
        /// </summary>
        /// <param name="userInfo">credentials for the user being unlocked</param>
        /// <param name="result">The result from the unlocj account attempt from ADJNet's perspective</param>
        public static void UnlockAccountAttempt(UserInfo userInfo, UnlockAccountResult result)
        {
            // Unlock is identified by UserIdentity, not Username, in both the trace and the event
            // log.
            ExplicitTracer.Tracer.WriteInformation(
                string.Format(
                    "An unlock account attempt was made for user: {0} resulting in: {1}",
                    userInfo == null ? "<unknown>" : userInfo.UserIdentity, 
                    result.UnlockAccountStatus));
            
            Logger.LogMessage(
                UnlockAccountAttemptInformationCode, 
                DelegatedExplicitCategory, 
                MessageType.Information, 
                null, 
                string.Format(Resources.UnlockAccountAttemptFormat, 
                userInfo == null ? Resources.Unknown : userInfo.UserIdentity,
                result.UnlockAccountStatus));
        }

        /// <summary>
        /// Log something about a change password attempt
        /// </summary>
        /// <param name="userInfo">credentials for the user being changed</param>
        /// <param name="result">The result from the change password attempt from ADJNet's perspective</param>
        public static void ChangePasswordAttempt(UserInfo userInfo,
            ChangePasswordResult result)
        {
            ExplicitTracer.Tracer.WriteInformation(
                string.Format(
                    "An attempt was made for user: {0} to change their password resulting in: {1}", 
                    userInfo == null ? "<unknown>" : userInfo.Username, 
                    result.ChangePasswordStatus));

            Logger.LogMessage(ChangePasswordAttemptInformationCode, 
                DelegatedExplicitCategory, 
                MessageType.Information, 
                null, 
                string.Format(Resources.ChangePasswordAttemptFormat, 
                userInfo == null ? Resources.Unknown : userInfo.Username, 
                result.ChangePasswordStatus));
        }

        /// <summary>
        /// Log something about a reset password attempt
        /// </summary>
        /// <param name="userInfo">credentials for the user being reset</param>
        /// <param name="result">The result from the reset password attempt from ADJNet's perspective</param>
        public static void ResetPasswordAttempt(UserInfo userInfo,
            ChangePasswordResult result)
        {
            ExplicitTracer.Tracer.WriteInformation(
                string.Format(
                    "An attempt was made for user: {0} to reset their password resulting in: {1}",
                    userInfo == null ? "<unknown>" : userInfo.Username,
                    result.ChangePasswordStatus));

            // Reset attempts are identified by Username here, although the service rejects only a
            // blank UserIdentity for resets, so Username may be empty in this log.
            Logger.LogMessage(
                ResetPasswordAttemptInformationCode,
                DelegatedExplicitCategory,
                MessageType.Information,
                null,
                string.Format(Resources.ResetPasswordAttemptFormat,
                userInfo == null ? Resources.Unknown : userInfo.Username,
                result.ChangePasswordStatus));
        }

        /// <summary>
        /// Log something about an authentication attempt that threw an exception
        /// </summary>
        /// <param name="userInfo">credentials for the user being authenticate</param>
        /// <param name="exception">The exception the operation threw</param>
        public static void AuthenticationThrewException(UserInfo userInfo,
            Exception exception)
        {
            // Both the trace and the event log entry carry the full exception. The event log
            // message has only the user name, with the exception passed separately.
            ExplicitTracer.Tracer.WriteError(
                string.Format(
                    "The following error occurred during authentication for user: {0}\r\n{1}", 
                    userInfo == null ? "<unknown>" : userInfo.Username, 
                    exception));

            Logger.LogMessage(AuthenticationThrewExceptionErrorCode, 
                DelegatedExplicitCategory, 
                MessageType.Error, 
                exception, 
                string.Format(Resources.AuthenticationThrewExceptionFormat, 
                userInfo == null ? Resources.Unknown : userInfo.Username));
        }

        /// <summary>
        /// Log something about an unlock account attempt that threw an exception
        /// </summary>
        /// <param name="userInfo">credentials for the user being unlocked</param>
        /// <param name="exception">The exception the operation threw</param>
        public static void UnlockAccountThrewException(UserInfo userInfo,
            Exception exception)
        {
            // The trace uses UserIdentity but the event log message below uses Username, so the
            // two can name the user differently.
            ExplicitTracer.Tracer.WriteError(
                string.Format(
                    "The following error occurred during unlock account for user: {0}\r\n{1}",
                    userInfo == null ? "<unknown>" : userInfo.UserIdentity,
                    exception));

            Logger.LogMessage(
                UnlockAccountThrewExceptionErrorCode,
                DelegatedExplicitCategory,
                MessageType.Error,
                exception,
                string.Format(
                    Resources.UnlockAccountThrewExceptionFormat,
                    userInfo == null ? Resources.Unknown : userInfo.Username));
        }

        /// <summary>
        /// Log something about a change password attempt that threw an exception
        /// </summary>
        /// <param name="userInfo">credentials for the user changing their password</param>
        /// <param name="exception">The exception the operation threw</param>
        public static void ChangePasswordThrewException(UserInfo userInfo,
            Exception exception)
        {
            ExplicitTracer.Tracer.WriteError(
                string.Format(
                    "The following error occurred during change password for user: {0}\r\n{1}", 
                    userInfo == null ? "<unknown>" : userInfo.Username, 
                    exception));

            Logger.LogMessage(ChangePasswordThrewExceptionErrorCode,
                DelegatedExplicitCategory, 
                MessageType.Error, 
                exception, 
                string.Format(Resources.ChangePasswordThrewExceptionFormat, 
                userInfo == null ? Resources.Unknown : userInfo.Username));
        }

        /// <summary>
        /// Log something about a reset password attempt that threw an exception
        /// </summary>
        /// <param name="userInfo">credentials for the user being reset</param>
        /// <param name="exception">The exception the operation threw</param>
        public static void ResetPasswordThrewException(UserInfo userInfo,
            Exception exception)
        {
            // As with unlock, the trace names the user by UserIdentity while the event log uses
            // Username.
            ExplicitTracer.Tracer.WriteError(
                string.Format(
                    "The following error occurred during reset password for user: {0}\r\n{1}",
                    userInfo == null ? "<unknown>" : userInfo.UserIdentity,
                    exception));

            Logger.LogMessage(ResetPasswordThrewExceptionErrorCode,
                DelegatedExplicitCategory,
                MessageType.Error,
                exception,
                string.Format(Resources.ResetPasswordThrewExceptionFormat,
                userInfo == null ? Resources.Unknown : userInfo.Username));
        }

        /// <summary>
        /// Log Category for Delegated Explicit Authentication
        /// </summary>
        [LoggingCategory("Delegated Explicit Authentication")] 
        public static readonly short DelegatedExplicitCategory = 1500;

        /// <summary>
        /// Authentication attempt information code
        /// </summary>
        public static readonly short AuthenticationAttemptInformationCode = 1;

        /// <summary>
        /// ChangePassword attempt information code
        /// </summary>
        public static readonly short ChangePasswordAttemptInformationCode = 2;

        /// <summary>
        /// AuthenticationThrewException error code
        /// </summary>
        public static readonly short AuthenticationThrewExceptionErrorCode = 3;

        /// <summary>
        /// ChangePasswordThrewException error code
        /// </summary>
        public static readonly short ChangePasswordThrewExceptionErrorCode = 4;

        /// <summary>
        /// Unlock attempt information code
        /// </summary>
        public static readonly short UnlockAccountAttemptInformationCode = 5;

        /// <summary>
        /// Unlock account threw exception code
        /// </summary>
        public static readonly short UnlockAccountThrewExceptionErrorCode = 6;

        /// <summary>
        /// Reset password attempt information code
        /// </summary>
        public static readonly short ResetPasswordAttemptInformationCode = 7;

        /// <summary>
        /// Reset password threw exception code
        /// </summary>
        public static readonly short ResetPasswordThrewExceptionErrorCode = 8;
    }
}
