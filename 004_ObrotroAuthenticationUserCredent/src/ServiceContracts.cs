using System.Collections.Generic;
using System.ServiceModel;

namespace Obrotro.Authentication.UserCredentialServices
{
    // The contracts derive from IClientChannel because the client opens its channels on them
    // directly, and scopes an OperationContext over each channel.

    /// <summary>
    /// The credential conversion contract of a Federated Authentication Server, at
    /// FederatedAuthenticationServer.ConvertCredentialsEndpoint.
    /// </summary>
    [ServiceContract]
    public interface IConvertCredentials : IClientChannel
    {
        /// <summary>
        /// Faults when the server does not support the given version.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FederatedAuthenticationServerFault))]
        void GetConvertCredentialsVersionNumber(int version);

        /// <summary>
        /// 0-99 while within the server's usage target, 100 at or over it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FederatedAuthenticationServerFault))]
        int GetLoadPercent();

        [OperationContract]
        [FaultContract(typeof(FederatedAuthenticationServerFault))]
        void PrepareSecurityContext(string userPrincipalName, string securityIdentifier, string userRole, string securityContext);

        [OperationContract]
        [FaultContract(typeof(FederatedAuthenticationServerFault))]
        string CreateCookie(string userPrincipalName, string securityIdentifier, string userRole, string securityContext);
    }

    /// <summary>
    /// The second version of the credential conversion contract, which also takes a disposition
    /// and logon evidence.
    /// </summary>
    [ServiceContract]
    public interface IConvertCredentials2 : IClientChannel
    {
        [OperationContract]
        [FaultContract(typeof(FederatedAuthenticationServerFault))]
        void PrepareSecurityContext2(string userPrincipalName, string securityIdentifier, string userRole, string securityContext, string disposition, List<KeyValuePair<string, byte[]>> evidence);

        [OperationContract]
        [FaultContract(typeof(FederatedAuthenticationServerFault))]
        string CreateCookie2(string userPrincipalName, string securityIdentifier, string userRole, string securityContext, string disposition, List<KeyValuePair<string, byte[]>> evidence);
    }

    /// <summary>
    /// The logon CSP contract of a Federated Authentication Server, at
    /// FederatedAuthenticationServer.LogonCspEndpoint. No operation of it is called in this
    /// suite.
    /// </summary>
    [ServiceContract]
    public interface ILogonCsp : IClientChannel
    {
    }

    /// <summary>
    /// The virtual smartcard contract of a Federated Authentication Server, at
    /// FederatedAuthenticationServer.VirtualSmartcardEndpoint. No operation of it is called in
    /// this suite.
    /// </summary>
    [ServiceContract]
    public interface IVirtualSmartcard : IClientChannel
    {
    }
}
