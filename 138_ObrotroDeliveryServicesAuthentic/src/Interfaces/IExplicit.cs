using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces
{
  /// <summary>
  /// Explicit credential logic which includes policy information.
  /// </summary>
  public interface IExplicit
  {
    /// <summary>
    /// Clears any internal state on the object.
    /// </summary>
    void ClearState();

    /// <summary>
    /// Settings read by this logic.
    /// </summary>
    ExplicitSettings Settings { get; }

    AuthenticationSettings AuthenticationSettings { get; }

    /// <summary>
    /// Returns a string which represents the UserName when IsExpiredOrMustChange is true.
    /// </summary>
    string ExpiredUser { get; }

    /// <summary>
    /// Determines if the authenticator supports account management
    /// </summary>
    bool AuthenticatorSupportsAccountManagement { get; }

    /// <summary>
    /// The account management policy
    /// </summary>
    AccountManagementPolicy AccountManagementPolicy { get; }

    /// <summary>
    /// Returns whether the password passes the complexity rules, without changing anything.
    /// </summary>
    bool PasswordMeetsComplexity(string password);

    /// <summary>
    /// Validates the supplied credentials.
    /// </summary>
    AuthenticationResult Authenticate(string userName, string domain, string password);

    /// <summary>
    /// Unlocks the given account, subject to AccountManagementPolicy.
    /// </summary>
    UnlockAccountResult UnlockAccount(UserInfo userInfo);

    /// <summary>
    /// Throws if a domain restriction fails.
    /// </summary>
    void PerformDomainRestriction(UserInfo UserInfo);

    /// <summary>
    /// Policy deciding whether and how passwords may be changed.
    /// </summary>
    ChangePasswordPolicy ChangePasswordPolicy { get; }

    /// <summary>
    /// This variant must be called if the user's account OR password has expired.
    /// </summary>
    ChangePasswordResult ChangeExpiredPassword(string oldPassword, string newPassword);

    /// <summary>
    /// Changes the password of the user named by the principal, who must supply the old password.
    /// </summary>
    ChangePasswordResult ChangePassword(Security.Claims.Interfaces.IClaimsPrincipal principal, string oldPassword, string newPassword);

    /// <summary>
    /// Same as ChangePassword, but the user is given directly rather than through a principal.
    /// </summary>
    ChangePasswordResult ChangePasswordForUser(UserInfo userInfo, string oldPassword, string newPassword);

    /// <summary>
    /// Resets the password for the specifed user.
    /// </summary>
    ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword);
  }
}
