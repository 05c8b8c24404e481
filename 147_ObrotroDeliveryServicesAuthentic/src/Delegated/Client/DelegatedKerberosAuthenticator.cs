using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
using Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client
{
    /// <summary>
    /// Sends sign-on requests to the remote service and turns WCF faults into a failure result
    /// instead of throwing them.
    /// </summary>
    public class DelegatedKerberosAuthenticator : ClientProxyBase35<DelegatedKerberosAuthenticationClientSettings, IDelegatedKerberosAuthenticator>, IKerberosAuthenticator
    {
        public DelegatedKerberosAuthenticator(DelegatedKerberosAuthenticationClientSettings clientSettings)
            : base(clientSettings)
        {
            // The null check runs after the base constructor has already received clientSettings.
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
        }

        #region Overridden ClientProxyBase35 Members

        /// <summary>
        /// The cast in each Authenticate method depends on this returning a
        /// DelegatedKerberosAuthenticationClientProxy.
        /// </summary>
        protected override ClientBase<IDelegatedKerberosAuthenticator> CreateClient(IClientEndpoint endpoint)
        {
            return new DelegatedKerberosAuthenticationClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Authenticates a user and returns the AuthenticationResult object.
        /// </summary>
        /// <param name="userPrincipalName"></param>
        /// <param name="clientRealm"></param>
        /// <returns></returns>
        public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm = null)
        {
            // Rejects empty as well as null, but reports both as a null argument.
            if (string.IsNullOrEmpty(userPrincipalName))
            {
                throw new ArgumentNullException("userPrincipalName");
            }

            DelegatedKerberosAuthenticationClientProxy clientProxy = null;
            try
            {
                clientProxy = (DelegatedKerberosAuthenticationClientProxy)GetClientProxy(this.ClientSettings.Endpoint);

                var authResult = clientProxy.Authenticate(userPrincipalName, clientRealm);

                // Closing before returning leaves the proxy Closed, so the finally block skips
                // Abort on the success path.
                clientProxy.Close();

                return authResult;
            }
            catch (FaultException faultException)
            {
                KerberosTracer.Tracer.WriteError("Delegated Kerberos Authentication Client: The following WCF fault occurred during Authenticate: {0}", faultException);
                // The result keeps the requested name so callers can tell whose sign-on failed.
                return new AuthenticationResult
                {
                    AuthenticationStatus = AuthenticationStatus.ServiceProviderFailure,
                    UserInfo = new UserInfo
                    {
                        UserIdentity = userPrincipalName,
                    }
                };
            }
            finally
            {
                // Abort runs on any path that did not reach a clean Close, including exceptions
                // thrown by Close itself, so the channel is never left open.
                if (clientProxy != null && clientProxy.State != CommunicationState.Closed)
                {
                    clientProxy.Abort();
                }
            }
        }
        /// <summary>
        /// Authenticates a user's x509 certificate using Kerberos S4U and returns the AuthenticationResult object.
        /// </summary>
        /// <param name="userCertificate"></param>
        /// <param name="domainHint"></param>
        /// <param name="accountName"></param>
        /// <returns></returns>
        public AuthenticationResult Authenticate(System.Security.Cryptography.X509Certificates.X509Certificate2 userCertificate, string domainHint = null, string accountName = null)
        {
            if (userCertificate == null)
            {
                throw new ArgumentNullException("userCertificate");
            }

            var certificateBytes = userCertificate.RawData;
            // An empty certificate is refused before any call to the service is made.
            if (certificateBytes == null || certificateBytes.Length == 0)
            {
                throw new ArgumentOutOfRangeException("userCertificate");
            }

            DelegatedKerberosAuthenticationClientProxy clientProxy = null;
            try
            {
                clientProxy = (DelegatedKerberosAuthenticationClientProxy)GetClientProxy(this.ClientSettings.Endpoint);

                // Only the raw certificate bytes are sent to the service.
                var authResult = clientProxy.AuthenticateCertificate(certificateBytes);

                clientProxy.Close();

                return authResult;
            }
            catch (FaultException faultException)
            {
                KerberosTracer.Tracer.WriteError("Delegated Kerberos Authentication Client: The following WCF fault occurred during Authenticate: {0}", faultException);
                // No user identity is known here, so UserInfo is left empty.
                return new AuthenticationResult
                {
                    AuthenticationStatus = AuthenticationStatus.ServiceProviderFailure,
                    UserInfo = new UserInfo()
                };
            }
            finally
            {
                // Same rule as above: a proxy not Closed after the call is aborted.
                if (clientProxy != null && clientProxy.State != CommunicationState.Closed)
                {
                    clientProxy.Abort();
                }
            }
        }

        /// <summary>
        /// Authenticates a user's x509 certificate using Kerberos S4U and returns the AuthenticationResult object.
        /// </summary>
        /// <param name="userCertificate"></param>
        /// <param name="domainHint"></param>
        /// <param name="accountName"></param>
        /// <returns></returns>
        public AuthenticationResult Authenticate(HttpClientCertificate userCertificate, string domainHint = null, string accountName = null)
        {
            if (userCertificate == null)
            {
                throw new ArgumentNullException("userCertificate");
            }

            // Both a null wrapper and a missing certificate are reported under the same parameter
            // name.
            if (userCertificate.Certificate == null)
            {
                throw new ArgumentNullException("userCertificate");
            }

            // Builds an X509Certificate2 from the raw bytes and uses the certificate overload, so
            // it shares that method's checks and fault handling.
            return Authenticate(new System.Security.Cryptography.X509Certificates.X509Certificate2(userCertificate.Certificate), domainHint, accountName);
        }

        #endregion
    }
}
