/*
 * Maps exceptions raised by WING during a resource launch to string keys for error messages, and
 * maps some of those keys back into authentication exceptions. GetLaunchErrorKey tests the
 * exception type in turn. For token and desktop failures it hands off to private helpers that look
 * deeper at the validation result or the desktop error type. ConvertToAuthenticationException
 * consumes keys like these, so the constants are the shared vocabulary between the two directions.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Specializations;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class ErrorCodes
    {
        /// <summary>
        /// Fallback for resource failures: returned for ResourceUnavailableException and for any
        /// desktop error type not matched in GetDesktopErrorMessageKey.
        /// </summary>
        public const string DEFAULT_RESOURCE_ERROR_KEY = "ResourceError";
        public const string APP_REMOVED_ERROR_KEY = "AppRemoved";
        public const string NO_MORE_ACTIVE_SESSIONS_ERROR_KEY = "NoMoreActiveSessions";
        public const string GENERAL_APP_LAUNCH_ERROR_KEY = "GeneralAppLaunchError";

        /// <summary>
        /// Keys from here to NOT_LICENSED come from authentication failures. All of them except
        /// NotLicensed are turned back into exceptions by ConvertToAuthenticationException.
        /// </summary>
        public const string CREDENTIALS_MUST_CHANGE_ERROR_KEY = "CredentialsMustChange";
        public const string GENERAL_CREDENTIALS_FAILURE_ERROR_KEY = "GeneralCredentialsFailure";
        public const string INVALID_CREDENTIALS_ERROR_KEY = "InvalidCredentials";
        public const string CREDENTIALS_EXPIRED_ERROR_KEY = "CredentialsExpired";
        public const string ACCOUNT_LOCKED_OUT_ERROR_KEY = "AccountLockedOut";
        public const string ACCOUNT_DISABLED_ERROR_KEY = "AccountDisabled";
        public const string INVALID_LOGON_HOURS_ERROR_KEY = "InvalidLogonHours";
        public const string NOT_LICENSED_ERROR_KEY = "NotLicensed";

        public const string UNAVAILABLE_DESKTOP_ERROR_KEY = "UnavailableDesktop";
        public const string COULD_NOT_CONNECT_TO_WORKSTATION_ERROR_KEY = "CouldNotConnectToWorkstation";
        public const string WORKSTATION_IN_MAINTENANCE_ERROR_KEY = "WorkstationInMaintenance";

        private static readonly Tracer tracer = TraceHelper.Tracer;

        /*******************************************************************
        * FUNCTION:     ConvertToAuthenticationException
        * DESCRIPTION:  Converts the errorCode to a proper exception
        *******************************************************************/
        public static void ConvertToAuthenticationException(this string errorCode)
        {
            // Comparison is ordinal and ignores case, so "invalidcredentials" also throws. The
            // four credential keys become BadPasswordException and the three account-state keys
            // become BadAccountException. Any other key, including NotLicensed and the launch and
            // desktop keys, returns without throwing. A null code throws NullReferenceException at
            // the first Equals call, because the method is invoked as an extension on it.
            if (errorCode.Equals(CREDENTIALS_MUST_CHANGE_ERROR_KEY, StringComparison.OrdinalIgnoreCase)
                || errorCode.Equals(GENERAL_CREDENTIALS_FAILURE_ERROR_KEY, StringComparison.OrdinalIgnoreCase)
                || errorCode.Equals(CREDENTIALS_EXPIRED_ERROR_KEY, StringComparison.OrdinalIgnoreCase)
                || errorCode.Equals(INVALID_CREDENTIALS_ERROR_KEY, StringComparison.OrdinalIgnoreCase))
            {
                throw new BadPasswordException();
            }
            else if (errorCode.Equals(ACCOUNT_LOCKED_OUT_ERROR_KEY, StringComparison.OrdinalIgnoreCase)
                || errorCode.Equals(ACCOUNT_DISABLED_ERROR_KEY, StringComparison.OrdinalIgnoreCase)
                || errorCode.Equals(INVALID_LOGON_HOURS_ERROR_KEY, StringComparison.OrdinalIgnoreCase))
            {
                throw new BadAccountException();
            }
        }

        /// <summary>
        /// Calculates the string resource key to use based on the type of the given exception
        /// </summary>
        /// <param name="exception">Exception returned from WING</param>
        /// <returns>String key associated with an error message for the given WING exception</returns>
        public static string GetLaunchErrorKey(Exception exception)
        {
            tracer.WriteVerbose("Launch failure with exception: {0}", exception);
            // Tests run in order and the first match wins, so a type deriving from more than one
            // tested type gets the earliest key. Example: an AccessTokenInvalidException whose
            // ValidationResult is FAILED_ACCOUNT_LOCKED_OUT passes through both
            // GetAuthErrorMessageKey overloads and yields "AccountLockedOut".
            // ConvertToAuthenticationException then turns that key into BadAccountException.
            if (exception is com.obrotro.wing.AccessTokenException)
            {
                return GetAuthErrorMessageKey((com.obrotro.wing.AccessTokenException)exception);
            }
            if (exception is com.obrotro.wing.NoSuchResourceException)
            {
                return APP_REMOVED_ERROR_KEY;
            }
            if (exception is com.obrotro.wing.DesktopUnavailableException)
            {
                return GetDesktopErrorMessageKey((com.obrotro.wing.DesktopUnavailableException)exception);
            }
            if (exception is com.obrotro.wing.ResourceUnavailableException)
            {
                return DEFAULT_RESOURCE_ERROR_KEY;
            }
            if (exception is com.obrotro.wing.SessionLimitExceededException)
            {
                return NO_MORE_ACTIVE_SESSIONS_ERROR_KEY;
            }
            // Any other exception type is logged as a warning and gets the generic launch key.
            tracer.WriteWarning("Launch failure with unknown exception type: {0}", exception.GetType());
            return GENERAL_APP_LAUNCH_ERROR_KEY; // generic error message for launch error
        }

        private static string GetAuthErrorMessageKey(com.obrotro.wing.AccessTokenException exception)
        {
            tracer.WriteVerbose("Auth failure with exception: {0}", exception);
            // Checked before the invalid-token case, so a password-expiry exception yields
            // CredentialsMustChange even if it also matches the next test.
            if (exception is com.obrotro.wing.PasswordExpiredException)
            {
                return CREDENTIALS_MUST_CHANGE_ERROR_KEY;
            }
            if (exception is com.obrotro.wing.AccessTokenInvalidException)
            {
                // Here the key comes from the token's validation result rather than from the
                // exception type.
                return GetAuthErrorMessageKey(((com.obrotro.wing.AccessTokenInvalidException)exception).ValidationResult);
            }
            tracer.WriteWarning("Auth failure with unknown exception type: {0}", exception);
            return GENERAL_CREDENTIALS_FAILURE_ERROR_KEY;
        }

        private static string GetAuthErrorMessageKey(com.obrotro.wing.types.AccessTokenValidationResult atvr)
        {
            // FAILED_SECRET_EXPIRED shares CredentialsMustChange with PasswordExpiredException,
            // while FAILED_ACCOUNT_EXPIRED gets its own CredentialsExpired key. Both end up as
            // BadPasswordException when converted back.
            if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED)
            {
                return INVALID_CREDENTIALS_ERROR_KEY;
            }
            if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED)
            {
                return CREDENTIALS_EXPIRED_ERROR_KEY;
            }
            if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT)
            {
                return ACCOUNT_LOCKED_OUT_ERROR_KEY;
            }
            if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED)
            {
                return ACCOUNT_DISABLED_ERROR_KEY;
            }
            if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS)
            {
                return INVALID_LOGON_HOURS_ERROR_KEY;
            }
            if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
            {
                return CREDENTIALS_MUST_CHANGE_ERROR_KEY;
            }
            if (atvr == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_NOT_LICENSED)
            {
                return NOT_LICENSED_ERROR_KEY;
            }
            // Any other validation result value falls back to the general credentials key, which
            // also converts back to BadPasswordException.
            return GENERAL_CREDENTIALS_FAILURE_ERROR_KEY;
        }

        private static string GetDesktopErrorMessageKey(com.obrotro.wing.DesktopUnavailableException exception)
        {
            // Only the error type decides the key. Three known types get specific keys and any
            // other falls back to the default resource error.
            com.obrotro.wing.types.DesktopUnavailableErrorType errorType = exception.ErrorType;

            if (errorType == com.obrotro.wing.types.DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION)
            {
                return UNAVAILABLE_DESKTOP_ERROR_KEY;
            }
            if (errorType == com.obrotro.wing.types.DesktopUnavailableErrorType.CONNECTION_REFUSED)
            {
                return COULD_NOT_CONNECT_TO_WORKSTATION_ERROR_KEY;
            }
            if (errorType == com.obrotro.wing.types.DesktopUnavailableErrorType.WORKSTATION_IN_MAINTENANCE)
            {
                return WORKSTATION_IN_MAINTENANCE_ERROR_KEY;
            }
            return DEFAULT_RESOURCE_ERROR_KEY;
        }
    }
}
