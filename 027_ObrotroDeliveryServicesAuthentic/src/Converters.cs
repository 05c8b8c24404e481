/*
 * Extension methods that carry user credentials and results between the local authentication types
 * and the WING API. ToAccessToken builds a WING token from a UserInfo's identity and password, and
 * marks a password-based token expired when the user is flagged so; any failure is traced and
 * returns null. ToAuthenticationResult rebuilds a local result from a WING validity answer plus
 * the token that was checked, using the private MapAuthenticationStatus for the status.
 * ToChangePasswordStatus maps WING change-password codes, with any code it does not list becoming
 * FailedChangePassword.
 */
namespace Obrotro.DeliveryServices.Authentication.XmlServiceAuthenticator
{
    using Obrotro.DeliveryServices.Authentication.Explicit;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.WING;
    using Obrotro.DeliveryServices.WING.Adaptors;

    /// <summary>
    /// Conversion functions to translate between WING API's and the Xml Service Authenter
    /// types.
    /// </summary>
    public static class Converters
    {
        /// <summary>
        /// Converts UserInfo to a WING access token.
        /// </summary>
        /// <param name="userInfo">The user info.</param>
        /// <param name="authConfig">The authentication configuration.</param>
        /// <returns>A wing access token.</returns>
        public static WingExplicitAccessToken ToAccessToken(this UserInfo userInfo, WingAuthenticationConfiguration authConfig)
        {
            // A null password is rejected here, outside the try, so the caller gets an
            // ArgumentOutOfRangeException instead of a null token.
            if (userInfo.Password == null)
            {
                throw new System.ArgumentOutOfRangeException("userInfo");
            }

            // Every exception from building or adjusting the token is caught below and turned into
            // a null return, which callers treat as a failed attempt.
            try
            {
                // Only the identity, the password and the configuration come from the caller; the
                // second and fourth arguments are fixed as null and an empty string.
                WingExplicitAccessToken returnVal = AccessTokenConverter.GetAccessToken(userInfo.UserIdentity, null, userInfo.Password, string.Empty, authConfig);

                if (userInfo.PasswordExpired)
                {
                    // Only password-based tokens can carry the expired flag; a token of any other
                    // type is returned unchanged even when PasswordExpired is set.
                    var passwordBasedToken = returnVal.Token as com.obrotro.authentication.tokens.PasswordBasedToken;
                    if (passwordBasedToken != null)
                    {
                        passwordBasedToken.ExpirePassword();
                    }
                }

                return returnVal;
            }
            catch (System.Exception e)
            {
                // Only the exception message is traced, not the stack.
                TraceHelper.Tracer.WriteError("WingExplicit GetAccessToken failed: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Converts a access token validity result to the local type.
        /// </summary>
        /// <param name="accessTokenValidity">The access token validity.</param>
        /// <param name="token">The original instance.</param>
        /// <param name="obtainExpiryInformation">Whether to populate the expiry warning object.</param>
        /// <returns>
        /// The local authentication result.
        /// </returns>
        public static AuthenticationResult ToAuthenticationResult(this com.obrotro.wing.AccessTokenValidity accessTokenValidity, WingExplicitAccessToken token, bool obtainExpiryInformation)
        {
            // The token is required because the returned user info is rebuilt from it;
            // accessTokenValidity itself is not checked for null.
            if (token == null)
            {
                throw new System.ArgumentNullException("token");
            }

            // pbt is null for tokens that are not password based, which makes PasswordExpired
            // false below.
            var pbt = token.Token as com.obrotro.authentication.tokens.PasswordBasedToken;

            // Groups are copied into a new list, or an empty one when the token has none. A
            // negative DaysUntilPasswordExpiry never produces an expiry warning; otherwise a
            // warning is built only when obtainExpiryInformation is true. For example, 5 days with
            // the flag set gives PasswordExpiryWarning(5, IsPasswordWarningRequired), while -1
            // days gives none whatever the flag.
            return new AuthenticationResult()
            {
                AuthenticationStatus = MapAuthenticationStatus(accessTokenValidity.ValidationResult),
                UserInfo = new UserInfo()
                {
                    UserIdentity = token.UserIdentity,
                    UserSecurityIdentifier = token.UserSID,
                    Groups = token.GroupSIDs == null ? new System.Collections.Generic.List<string>() : new System.Collections.Generic.List<string>(token.GroupSIDs),
                    Password = token.Password,
                    PasswordExpired = pbt != null && pbt.HasPasswordExpired,
                    SAMTranslationNeedless = true
                },
                PasswordInfo = accessTokenValidity.DaysUntilPasswordExpiry < 0 ? 
                    new UserPasswordInfo { CanChangePassword = true } : 
                    new UserPasswordInfo
                    {
                        CanChangePassword = true,
                        PasswordExpiryWarning = obtainExpiryInformation ? new PasswordExpiryWarning(accessTokenValidity.DaysUntilPasswordExpiry, accessTokenValidity.IsPasswordWarningRequired) : null
                    }
            };
        }

        /// <summary>
        /// Translates WING password change status to change password result.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>Result code.</returns>
        public static ChangePasswordStatus ToChangePasswordStatus(this com.obrotro.wing.types.ChangePasswordResult result)
        {
            // The checks run in order, and any code not matched falls through to
            // FailedChangePassword; for example, NOT_SUPPORTED ends there.
            if (result == com.obrotro.wing.types.ChangePasswordResult.SUCCESS)
            {
                return ChangePasswordStatus.Success;
            }

            if (result == com.obrotro.wing.types.ChangePasswordResult.NEW_INVALID)
            {
                return ChangePasswordStatus.NewInvalidPasswordComplexity;
            }

            if (result == com.obrotro.wing.types.ChangePasswordResult.USER_OR_OLD_INVALID)
            {
                return ChangePasswordStatus.OldInvalid;
            }

            return ChangePasswordStatus.FailedChangePassword;
        }

        /// <summary>
        /// Maps the validation result to the local authentication status.
        /// </summary>
        /// <param name="result">The validation result.</param>
        private static AuthenticationStatus MapAuthenticationStatus(com.obrotro.wing.types.AccessTokenValidationResult result)
        {
            // SUCCESS and SUCCESS_IN_EXPIRY_PERIOD both become Success, so the status does not
            // record the expiry period; that information only reaches callers through
            // PasswordInfo.
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.SUCCESS)
            {
                return AuthenticationStatus.Success;
            }
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.SUCCESS_IN_EXPIRY_PERIOD)
            {
                return AuthenticationStatus.Success;
            }
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.FAILED)
            {
                return AuthenticationStatus.Failed;
            }
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_DISABLED)
            {
                return AuthenticationStatus.FailedAccountDisabled;
            }
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_EXPIRED)
            {
                return AuthenticationStatus.FailedAccountExpired;
            }
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT)
            {
                return AuthenticationStatus.FailedAccountLockedOut;
            }
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_NOT_LICENSED)
            {
                return AuthenticationStatus.FailedNotLicensed;
            }
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_OUTSIDE_LOGIN_HOURS)
            {
                return AuthenticationStatus.FailedOutsideLoginHours;
            }
            if (result == com.obrotro.wing.types.AccessTokenValidationResult.FAILED_SECRET_EXPIRED)
            {
                return AuthenticationStatus.FailedSecretExpired;
            }
            // Any result not listed above is reported as a plain Failed, the same as FAILED.
            return AuthenticationStatus.Failed;
        }
    }
}
