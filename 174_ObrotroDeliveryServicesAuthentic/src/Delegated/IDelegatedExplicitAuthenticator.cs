using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated
{
    /// <summary>
    /// A service contract for delegated explicit authentication.
    /// The Authentication Delegate service will implement this service contract.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/Explicit/DelegatedAuthenticator")]
    public interface IDelegatedExplicitAuthenticator
    {
        /// <summary>
        /// Authenticate a user using explicit credentials (user name and password)
        /// </summary>
        /// <param name="userInfo">The user identity</param>
        /// <param name="obtainExpiryInformation">If true then also try to obtain expiry information</param>
        /// <returns><see cref="AuthenticationResult"/></returns>
        [OperationContract]
        AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation);

        /// <summary>
        /// Unlock the user account.
        /// </summary>
        /// <param name="userInfo">The user identity</param>
        [OperationContract]
        UnlockAccountResult UnlockAccount(UserInfo userInfo);

        /// <summary>
        /// Change the user's password.
        /// </summary>
        /// <param name="userInfo">The user identity</param>
        /// <param name="oldPassword">The current password</param>
        /// <param name="newPassword">The new password</param>
        [OperationContract]
        ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword);

        /// <summary>
        /// Reset the password.
        /// </summary>
        /// <param name="userInfo">The user identity</param>
        /// <param name="newPassword">The new password</param>
        [OperationContract]
        ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword);
    }
}
