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
        /// Windows logon-failure code. Only this code maps InvalidCredentials to
        /// VpnErrCode.InvalidCredentials.
        /// </summary>
        const int ERROR_LOGON_FAILURE = 1326;

        /// <summary>
        /// Helper method to return the integer value of a VpnErrCode as a string
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static string ToIntString(this VpnErrCode c)
        {
            // Writes the numeric value, for example "5", rather than the enum name. Renumbering
            // VpnErrCode changes what clients receive.
            return string.Format("{0}", (int)c);
        }

        public static VpnErrCode ToVpnErrCode(this Obrotro.DeliveryServices.Security.Authentication.AuthenticationResult authResult)
        {
            VpnErrCode result = ToVpnErrCodeInternal(authResult);
            // authResult must not be null. It is dereferenced here after the mapping as well as
            // inside it.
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
            switch (authResult.AuthenticationStatus)
            {
                // Success values should never reach here; if they do, they are mapped to
                // SystemError and traced as an error.
                case Security.Authentication.AuthenticationStatus.Success:
                case Security.Authentication.AuthenticationStatus.Success_PasswordExpiryWarning:
                    Tracer.WriteError("VpnErrCodeExtensions.ToVpnErrCode Failed due to being called with a success code! '{0}' ", authResult.AuthenticationStatus);
                    return VpnErrCode.SystemError;

                case Security.Authentication.AuthenticationStatus.InvalidCredentials:
                    // This should be either "Invalid username or password" OR "Login not permitted" depending on the nature
                    // of the logon failure.
                    if (authResult.WindowsErrorCode == ERROR_LOGON_FAILURE) return VpnErrCode.InvalidCredentials;
                    else return VpnErrCode.LoginNotPermitted;

                case Security.Authentication.AuthenticationStatus.InvalidDomain:
                case Security.Authentication.AuthenticationStatus.UnknownGeneralError:
                case Security.Authentication.AuthenticationStatus.PasswordHasExpired:
                    return VpnErrCode.LoginNotPermitted;

                case Security.Authentication.AuthenticationStatus.AccountExpired:
                // AccountExpired shares the PasswordExpired code, but only PasswordMustBeChanged
                // sets mustChangePassword in the failure reply.
                case Security.Authentication.AuthenticationStatus.PasswordMustBeChanged:
                    return VpnErrCode.PasswordExpired;

                case Security.Authentication.AuthenticationStatus.AccountDisabled:
                    return VpnErrCode.AccountDisabled;

                case Security.Authentication.AuthenticationStatus.UserAccountDoesNotExist:
                    // A missing account is reported with the same code as a disabled one.
                    return VpnErrCode.AccountDisabled;

                case Security.Authentication.AuthenticationStatus.AccountLockedOut:
                    return VpnErrCode.AccountLocked;

                case Security.Authentication.AuthenticationStatus.RestrictedLoginHoursEnforced:
                    return VpnErrCode.RestrictedLoginHours;

                case Security.Authentication.AuthenticationStatus.BadUsernameFormat:
                case Security.Authentication.AuthenticationStatus.InvalidDomainForUPN:
                case Security.Authentication.AuthenticationStatus.InvalidUsernameInDomain:
                    return VpnErrCode.BadUserFormat;

                case Security.Authentication.AuthenticationStatus.UserNotFound:
                    return VpnErrCode.UserNotFound;

                case Security.Authentication.AuthenticationStatus.InvalidPasswordFormat:
                    return VpnErrCode.BadpasswordFormat;
            }

           Tracer.WriteError("VpnErrCodeExtensions.ToVpnErrCode Failed due to unhandled enum: '{0}' ", authResult.AuthenticationStatus);

            // New AuthenticationStatus values fall through to SystemError until a case is added
            // for them.
            return VpnErrCode.SystemError;
        }

        private static VpnErrCode ToVpnErrCodeInternal(ChangePasswordStatus changeStatus)
        {
            switch (changeStatus)
            {
                case ChangePasswordStatus.InvalidCredentials: return VpnErrCode.InvalidCredentials;
                case ChangePasswordStatus.PasswordDoesNotMeetComplexityRequirements:
                case ChangePasswordStatus.PasswordInHistory: return VpnErrCode.ErrorChangingPassword;

                case ChangePasswordStatus.NewPasswordRejected:
                case ChangePasswordStatus.PasswordCannotBeUsedGenericReason:
                case ChangePasswordStatus.NoWritePermissionsToModifyPasswords:
                case ChangePasswordStatus.PasswordTooShort:
                case ChangePasswordStatus.GeneralErrorChangingPassword:  return VpnErrCode.CouldNotUpdatePassword;
                case ChangePasswordStatus.Success:
                    Tracer.WriteError("ToVpnErrCodeInternal received the Success enum value!! - It should not have been called.");
                     return VpnErrCode.SystemError;
                default:
                    Tracer.WriteError("ToVpnErrCodeInternal received an unhandled ChangePasswordStatus value '{0}'", changeStatus);
                     return VpnErrCode.SystemError;
            }
        }
    }
}
