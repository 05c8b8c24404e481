using System;
using System.ServiceModel;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated
{
    /// <summary>
    /// The namespace is part of the wire contract, so client and service must use the same value.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/Kerberos/DelegatedAuthenticator")]
    public interface IDelegatedKerberosAuthenticator
    {
        [OperationContract]
        AuthenticationResult Authenticate(string userPrincipalName, string clientRealm);

        /// <summary>
        /// The certificate is sent as its raw encoded bytes.
        /// </summary>
        [OperationContract]
        AuthenticationResult AuthenticateCertificate(Byte[] userCertificate);
    }
}
