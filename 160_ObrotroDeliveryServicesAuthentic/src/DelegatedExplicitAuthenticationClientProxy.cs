/*
 * A WCF client proxy whose four account operations each pass their arguments to the channel that
 * ClientBase creates for IDelegatedExplicitAuthenticator and return the service's result
 * unchanged.
 */
using System.ServiceModel;

using Obrotro.DeliveryServices.Authentication.Explicit.Delegated;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Client
{
    public class DelegatedExplicitAuthenticationClientProxy : ClientBase<IDelegatedExplicitAuthenticator>, IDelegatedExplicitAuthenticator
    {
        /// <summary>
        /// With no arguments, ClientBase takes its binding and address from the application's
        /// configured client endpoint.
        /// </summary>
        public DelegatedExplicitAuthenticationClientProxy()
        {
        }
        /// <summary>
        /// Used by DelegatedExplicitAuthenticator.CreateClient, which supplies the binding and
        /// address from its settings.
        /// </summary>
        public DelegatedExplicitAuthenticationClientProxy(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            // Exceptions from the call, including WCF faults, reach the caller unchanged.
            return Channel.Authenticate(userInfo, obtainExpiryInformation);
        }

        public UnlockAccountResult UnlockAccount(UserInfo userInfo)
        {
            return Channel.UnlockAccount(userInfo);
        }

        public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            return Channel.ChangePassword(userInfo, oldPassword, newPassword);
        }

        public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword)
        {
            return Channel.ResetPassword(userInfo, newPassword);
        }
    }
}
