namespace Obrotro.DeliveryServices.Authentication.Kerberos.Native
{
    using System.Security.Principal;

    using Obrotro.DeliveryServices.Security.Authentication;

    /// <summary>
    /// Turns the identity of a successful S4U logon into a successful authentication result.
    /// </summary>
    public static class WindowsIdentityExtensions
    {
        public static AuthenticationResult GetSuccessAuthenticationResult(this WindowsIdentity identity)
        {
            var userInfo = UserInfo.Parse(identity.Name);
            userInfo.UserSecurityIdentifier = identity.User == null ? null : identity.User.Value;
            return new AuthenticationResult
            {
                AuthenticationStatus = AuthenticationStatus.Success,
                UserInfo = userInfo
            };
        }
    }
}
