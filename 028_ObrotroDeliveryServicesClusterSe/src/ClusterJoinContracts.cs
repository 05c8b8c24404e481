namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    using System.ServiceModel;
    using System.Runtime.Serialization;

    using Obrotro.DeliveryServices.Framework.Utilities;

    /// <summary>
    /// The server group join service as other servers call it: the joiner asks the authorizer.
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/Obrotro/DeliveryServices/ClusterService/")]
    public interface IClusterJoin
    {
        [OperationContract]
        ClusterAuthorizationResponse DoAuthorization(ClusterAuthorizationRequest clusterRequest);

        [OperationContract]
        ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest clusterRequest);

        [OperationContract]
        ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest clusterRequest);

        [OperationContract]
        ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest clusterRequest);
    }

    /// <summary>
    /// The server group join service as this machine's own tools call it.
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/Obrotro/DeliveryServices/ClusterService/")]
    public interface IClusterJoinLocal
    {
        [OperationContract]
        ClusterResponse StartJoinCluster(ClusterJoinRequest joinRequest);

        [OperationContract]
        ClusterJoinResponse GetJoinStatus();

        [OperationContract]
        ClusterPasscodeResponse GetPasscode();
    }

    /// <summary>
    /// A request that names the joining server; the server travels as its host and machine names.
    /// </summary>
    [DataContract]
    public class ClusterRequest
    {
        [DataMember]
        public string JoinerHostName { get; set; }

        [DataMember]
        public string JoinerMachineName { get; set; }

        public ServerInfo Joiner
        {
            get { return ToServerInfo(JoinerMachineName, JoinerHostName); }
            set
            {
                JoinerHostName = value == null ? null : value.Hostname;
                JoinerMachineName = value == null ? null : value.MachineName;
            }
        }

        internal static ServerInfo ToServerInfo(string machineName, string hostname)
        {
            return string.IsNullOrEmpty(hostname) ? null : new ServerInfo(machineName, hostname);
        }
    }

    /// <summary>
    /// Asks the local service to join the server group of the authorizer.
    /// </summary>
    [DataContract]
    public class ClusterJoinRequest : ClusterRequest
    {
        [DataMember]
        public string AuthorizerHostName { get; set; }

        [DataMember]
        public string AuthorizerMachineName { get; set; }

        [DataMember]
        public string Passcode { get; set; }

        public ServerInfo Authorizer
        {
            get { return ToServerInfo(AuthorizerMachineName, AuthorizerHostName); }
            set
            {
                AuthorizerHostName = value == null ? null : value.Hostname;
                AuthorizerMachineName = value == null ? null : value.MachineName;
            }
        }
    }

    /// <summary>
    /// The joiner's passcode, presented to the authorizer.
    /// </summary>
    [DataContract]
    public class ClusterAuthorizationRequest : ClusterRequest
    {
        public ClusterAuthorizationRequest(string passcode, ServerInfo joiner)
        {
            Passcode = passcode;
            Joiner = joiner;
        }

        [DataMember]
        public string Passcode { get; set; }
    }

    /// <summary>
    /// The security code the authorizer gave the joiner, to fetch the server group's details.
    /// </summary>
    [DataContract]
    public class ClusterDetailsRequest : ClusterRequest
    {
        public ClusterDetailsRequest(string securityCode, ServerInfo joiner)
        {
            SecurityCode = securityCode;
            Joiner = joiner;
        }

        [DataMember]
        public string SecurityCode { get; set; }
    }

    /// <summary>
    /// The joiner's outcome of its setup, with its certificate when it succeeded.
    /// </summary>
    [DataContract]
    public class ClusterConfirmRequest : ClusterRequest
    {
        public ClusterConfirmRequest(ClusterJoinStatus joinerStatus, string authSecurityCode, byte[] joinerCertificate, ServerInfo joiner)
        {
            JoinerStatus = joinerStatus;
            AuthSecurityCode = authSecurityCode;
            JoinerCertificate = joinerCertificate;
            Joiner = joiner;
        }

        [DataMember]
        public ClusterJoinStatus JoinerStatus { get; set; }

        [DataMember]
        public string AuthSecurityCode { get; set; }

        [DataMember]
        public byte[] JoinerCertificate { get; set; }
    }

    /// <summary>
    /// The authorizer's outcome of adding the joiner.
    /// </summary>
    [DataContract]
    public class ClusterCompleteRequest
    {
        public ClusterCompleteRequest(ClusterJoinStatus authorizerStatus)
        {
            AuthorizerStatus = authorizerStatus;
        }

        [DataMember]
        public ClusterJoinStatus AuthorizerStatus { get; set; }
    }

    /// <summary>
    /// The authorizer's answer to a passcode, with the security code when it matched.
    /// </summary>
    [DataContract]
    public class ClusterAuthorizationResponse : ClusterResponse
    {
        [DataMember]
        public string SecurityCode { get; set; }
    }

    /// <summary>
    /// The server group's details, as the authorizer (the server that makes them) gives them.
    /// </summary>
    [DataContract]
    public class ClusterDetailsResponse : ClusterResponse
    {
        public ClusterDetailsResponse()
        {
            Authorizer = ServerInfo.LocalServer;
        }

        [DataMember]
        public string AuthorizerHostName { get; set; }

        [DataMember]
        public string AuthorizerMachineName { get; set; }

        [DataMember]
        public byte[] AuthorizerCertificate { get; set; }

        [DataMember]
        public string ClusterAddress { get; set; }

        [DataMember]
        public long SelectedIISWebSiteId { get; set; }

        public ServerInfo Authorizer
        {
            get { return ClusterRequest.ToServerInfo(AuthorizerMachineName, AuthorizerHostName); }
            set
            {
                AuthorizerHostName = value == null ? null : value.Hostname;
                AuthorizerMachineName = value == null ? null : value.MachineName;
            }
        }
    }

    /// <summary>
    /// The authorizer's acknowledgement of the joiner's setup.
    /// </summary>
    [DataContract]
    public class ClusterConfirmResponse : ClusterResponse
    {
    }
}
