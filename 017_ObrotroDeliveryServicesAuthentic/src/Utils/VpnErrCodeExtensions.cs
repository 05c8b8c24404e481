/*
 * Maps authentication and password-change outcomes to the VpnErrCode values that failure replies
 * send as NSC_VPNERR, and renders codes as decimal strings. The public ToVpnErrCode overloads
 * delegate to private switch mappings, then trace the input alongside the chosen code. Success
 * statuses and any unlisted value map to SystemError and write an error trace, since these
 * mappings serve failures only.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Tracing;
namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils
{
    /// <summary>
    /// Helper extension methods for VpnErrCode and associated enum mapping events.
    /// </summary>
    public static class VpnErrCodeExtensions
    {
        static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// This is the Win32 logon-failure code for a bad user name or password. Only this code
        /// turns a plain Failed status into InvalidCredentials.
        /// </summary>
        const int ERROR_LOGON_FAILURE = 1326;

        /// <summary>
        /// Helper method to return the integer value of a VpnErrCode as a string
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static string ToIntString(this VpnErrCode c)
        {
            // Formats the enum's underlying integer, so the reply carries the number and not the
            // enum name.
            return string.Format("{0}", (int)c);
        }

        public static VpnErrCode ToVpnErrCode(this Obrotro.DeliveryServices.Security.Authentication.AuthenticationResult authResult)
        {
            VpnErrCode result = ToVpnErrCodeInternal(authResult);
            // The trace records the Windows error code too, so a code chosen from WindowsErrorCode
            // can be explained from the logs.
            Tracer.WriteVerbose("VpnErrCodeExtensions.ToVpnErrCode called with AuthenticationStatus'{0}' WinError: '{1}' returning '{2}'",
                                                                        authResult.AuthenticationStatus, authResult.WindowsErrorCode,
                                                                        result);
            return result;
        }

        public static VpnErrCode ToVpnErrCode(this Authentication.Explicit.Interfaces.ChangePasswordStatus changeStatus)
        {
            VpnErrCode result = ToVpnErrCodeInternal(changeStatus);
            Tracer.WriteVerbose("VpnErrCodeExtensions.ToVpnErrCode called with ChangePasswordStatus '{0}' returning '{1}'", 
                                                                    changeStatus, result);
            return result;
        }


        private static VpnErrCode ToVpnErrCodeInternal(Obrotro.DeliveryServices.Security.Authentication.AuthenticationResult authResult)
        {
            // Failed with WindowsErrorCode 1326 gives InvalidCredentials. Failed with any other
            // code, for example 1327, gives LoginNotPermitted.
            switch (authResult.AuthenticationStatus)
            {
                // A success reaching this mapping still yields a code, SystemError, so the caller
                // receives a reply rather than an exception.
                case Security.Authentication.AuthenticationStatus.Success:
                case Security.Authentication.AuthenticationStatus.SuccessInExpiryPeriod:
                    Tracer.WriteError("VpnErrCodeExtensions.ToVpnErrCode Failed due to being called with a success code! '{0}' ", authResult.AuthenticationStatus);
                    return VpnErrCode.SystemError;

                case Security.Authentication.AuthenticationStatus.Failed:
                    // This should be either "Invalid username or password" OR "Login not permitted" depending on the nature
                    // of the logon failure.
                    if (authResult.WindowsErrorCode == ERROR_LOGON_FAILURE) return VpnErrCode.InvalidCredentials;
                    else return VpnErrCode.LoginNotPermitted;

                // Invalid domain, internal error and expired secret share the generic
                // LoginNotPermitted code rather than each having its own.
                case Security.Authentication.AuthenticationStatus.FailedInvalidDomain:
                case Security.Authentication.AuthenticationStatus.InternalError:
                case Security.Authentication.AuthenticationStatus.FailedSecretExpired:
                    return VpnErrCode.LoginNotPermitted;

                case Security.Authentication.AuthenticationStatus.FailedAccountExpired:
                // FailedAccountExpired shares the PasswordExpired code, but only FailedChangeExpiredSecret
                // sets mustChangePassword in the failure reply.
                case Security.Authentication.AuthenticationStatus.FailedChangeExpiredSecret:
                    return VpnErrCode.PasswordExpired;

                case Security.Authentication.AuthenticationStatus.FailedAccountDisabled:
                    return VpnErrCode.AccountDisabled;

                case Security.Authentication.AuthenticationStatus.FailedAccountLockedOut:
                    return VpnErrCode.AccountLocked;

                case Security.Authentication.AuthenticationStatus.FailedOutsideLoginHours:
                    return VpnErrCode.RestrictedLoginHours;

                case Security.Authentication.AuthenticationStatus.FailedInvalidCredentialFormat:
                    return VpnErrCode.BadUserFormat;

                case Security.Authentication.AuthenticationStatus.FailedPasswordComplexity:
                    return VpnErrCode.BadpasswordFormat;
            }

           // Reached only for statuses without a case above. Such statuses fall back to
           // SystemError instead of throwing.
           Tracer.WriteError("VpnErrCodeExtensions.ToVpnErrCode Failed due to unhandled enum: '{0}' ", authResult.AuthenticationStatus);

            return VpnErrCode.SystemError;
        }

        /// <summary>
        /// OldInvalid maps to InvalidCredentials. NewInvalidPasswordComplexity and
        /// NewInvalidPasswordHistory map to ErrorChangingPassword. FailedNewPasswordComplexity and
        /// FailedChangePassword map to CouldNotUpdatePassword.
        /// </summary>
        private static VpnErrCode ToVpnErrCodeInternal(ChangePasswordStatus changeStatus)
        {
            switch (changeStatus)
            {
                case ChangePasswordStatus.OldInvalid: return VpnErrCode.InvalidCredentials;
                case ChangePasswordStatus.NewInvalidPasswordComplexity:
                case ChangePasswordStatus.NewInvalidPasswordHistory: return VpnErrCode.ErrorChangingPassword;

                case ChangePasswordStatus.FailedNewPasswordComplexity:
                case ChangePasswordStatus.FailedChangePassword:  return VpnErrCode.CouldNotUpdatePassword;
                // A failure reply built from a Success status would therefore carry SystemError.
                case ChangePasswordStatus.Success:
                    Tracer.WriteError("ToVpnErrCodeInternal received the Success enum value!! - It should not have been called.");
                     return VpnErrCode.SystemError;
                // Any status added later without its own case lands here and is reported as
                // SystemError.
                default:
                    Tracer.WriteError("ToVpnErrCodeInternal received an unhandled ChangePasswordStatus value '{0}'", changeStatus);
                     return VpnErrCode.SystemError;
            }
        }
    }
}
