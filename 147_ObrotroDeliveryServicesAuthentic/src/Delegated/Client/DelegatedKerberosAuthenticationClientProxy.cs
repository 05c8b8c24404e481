using System.ServiceModel;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated;
using Obrotro.DeliveryServices.Security.Authentication;
using System.ServiceModel.Channels;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client
{
    /// <summary>
    /// WCF client that forwards each call straight to the service channel, without any local
    /// checks.
    /// </summary>
    public class DelegatedKerberosAuthenticationClientProxy : ClientBase<IDelegatedKerberosAuthenticator>, IDelegatedKerberosAuthenticator
    {

        #region Constructors

        public DelegatedKerberosAuthenticationClientProxy()
        {
        }

        /// <summary>
        /// Takes the binding and address built from the configured endpoint.
        /// </summary>
        public DelegatedKerberosAuthenticationClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        #endregion

        #region Interface Implementation

        public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm)
        {
            return Channel.Authenticate(userPrincipalName, clientRealm);
        }

        public AuthenticationResult AuthenticateCertificate(byte[] userCertificate)
        {
            return this.Channel.AuthenticateCertificate(userCertificate);
        }

        #endregion
    }
}
