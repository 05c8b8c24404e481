using Obrotro.DeliveryServices.Security.Authentication;
using JetBrains.Annotations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Interfaces
{
    /// <summary>
    /// Interface for explicit authentication operations.
    /// Implementations of this interface allow validation of username-password pairs.
    /// 
    /// This will also include methods for unlock account, change password and reset password.
    /// </summary>
    [PublicAPI]
    public interface IExplicitAuthenticator
    {
        /// <summary>
        /// Authenticate a user using explicit credentials (user name and password)
        /// </summary>
        /// <param name="userInfo">The user identity</param>
        /// <param name="obtainExpiryInformation">If true then also try to obtain expiry information</param>
        /// <returns><see cref="AuthenticationResult"/></returns>
        AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation);

        /// <summary>
        /// Indicate if this authenticator supports the UnlockAccount, ChangePassword and ResetPassword methods.
        /// </summary>
        bool SupportsAccountManagement { get; }

        /// <summary>
        /// Unlock the user account.
        /// </summary>
        /// <param name="userInfo">The user identity</param>
        UnlockAccountResult UnlockAccount(UserInfo userInfo);

        /// <summary>
        /// Change the user's password.
        /// </summary>
        /// <param name="userInfo">The user identity</param>
        /// <param name="oldPassword">The current password</param>
        /// <param name="newPassword">The new password</param>
        ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword); 

        /// <summary>
        /// Reset the password.
        /// </summary>
        /// <param name="userInfo">The user identity</param>
        /// <param name="newPassword">The new password</param>
        ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword);
    }
}
