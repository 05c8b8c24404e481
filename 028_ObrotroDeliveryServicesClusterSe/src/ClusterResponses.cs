namespace Obrotro.DeliveryServices.ClusterService.Contract
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Where a server group join stands.
    /// </summary>
    [DataContract]
    public enum ClusterJoinStatus
    {
        [EnumMember] Unknown,
        [EnumMember] Success,
        [EnumMember] Failed,
        [EnumMember] Completed,
        [EnumMember] Initiated,
        [EnumMember] Authorizing,
        [EnumMember] AuthorizationSuccessful,
        [EnumMember] AlreadyInCluster,
        [EnumMember] Rejected,
        [EnumMember] RetryRequired,
        [EnumMember] RebindingZmqSubscribers,
        [EnumMember] JoinIdle,
        [EnumMember] JoinServiceStarting,
        [EnumMember] JoinOk,
        [EnumMember] JoinSuccess,
        [EnumMember] JoinError,
        [EnumMember] JoinFailure,
        [EnumMember] JoinDisallowed,
        [EnumMember] JoinVersionMismatch,
        [EnumMember] JoinWaitForPassphraseTimedOut,
        [EnumMember] JoinCheckingLicense,
        [EnumMember] JoinAuthorize,
        [EnumMember] JoinAuthorized,
        [EnumMember] JoinAuthorizerConfiguring,
        [EnumMember] JoinGetDetails,
        [EnumMember] JoinGetClusterDetails,
        [EnumMember] JoinGettingConfighash,
        [EnumMember] JoinPrepared,
        [EnumMember] JoinProcessing,
        [EnumMember] JoinDeploy,
        [EnumMember] JoinDeployOk,
        [EnumMember] JoinDeployFail,
        [EnumMember] JoinDeployRemove,
        [EnumMember] JoinConfigureOk
    }

    /// <summary>
    /// The answer to a server group request: its status and a message for the user.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ClusterJoinResponse))]
    [KnownType(typeof(ClusterPasscodeResponse))]
    public class ClusterResponse
    {
        public ClusterResponse()
        {
        }

        public ClusterResponse(string statusMessage, ClusterJoinStatus status)
        {
            StatusMessage = statusMessage;
            Status = status;
        }

        [DataMember]
        public ClusterJoinStatus Status { get; set; }

        [DataMember]
        public string StatusMessage { get; set; }
    }

    /// <summary>
    /// The join service's status, with the server at the other end of the join.
    /// </summary>
    [DataContract]
    public class ClusterJoinResponse : ClusterResponse
    {
        public ClusterJoinResponse()
        {
        }

        public ClusterJoinResponse(string statusMessage, ClusterJoinStatus status, string remoteServer)
        {
            StatusMessage = statusMessage;
            Status = status;
            RemoteServer = remoteServer;
        }

        [DataMember]
        public string RemoteServer { get; set; }
    }

    /// <summary>
    /// The passcode a joining server must present to this one.
    /// </summary>
    [DataContract]
    public class ClusterPasscodeResponse : ClusterResponse
    {
        public ClusterPasscodeResponse()
        {
        }

        public ClusterPasscodeResponse(string statusMessage, ClusterJoinStatus status, string passcode)
        {
            StatusMessage = statusMessage;
            Status = status;
            Passcode = passcode;
        }

        [DataMember]
        public string Passcode { get; set; }
    }
}
