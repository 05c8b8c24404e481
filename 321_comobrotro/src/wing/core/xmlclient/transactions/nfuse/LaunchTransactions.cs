namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    using System.Linq;
    using com.obrotro.authentication;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.core.xmlclient.util;
    using NFuseProtocol;

    /// <summary>
    /// Asks the farm for a logon ticket of the given type for the user, valid for TimeToLive seconds;
    /// a launch reference ties it to an earlier launch.
    /// </summary>
    public class TicketTransaction : NFuseAccessConditionTransaction {
        public TicketTransaction(IOConfig ioConfig, MPSService mpsService) : base(ioConfig, mpsService) {
        }

        public AccessToken AccessToken { private get; set; }
        public string TicketType { private get; set; }
        public string TicketTag { private get; set; }
        public int TimeToLive { private get; set; }
        public string LaunchReference { private get; set; }

        public MPSAuthTicket Ticket { get; private set; }

        public override void TransactImpl() {
            CheckIntegratedAuthCapability(AccessToken);
            var request = new TRequestTicket {
                Credentials = BuildCredentials(AccessToken),
                TicketType = new TTicketType { TicketType = TicketType },
                TicketTag = TicketTag,
                TimetoLive = TimeToLive,
                LaunchRef = LaunchReference,
                SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions)
            };
            var response = SendAndReceiveSingleNFuseMessage<TRequestTicket, TResponseTicket>(request, AccessToken);
            if (response.ErrorId != null || response.MPSError != null) {
                handleResponseError(response);
            }
            if (!string.IsNullOrEmpty(response.Ticket)) {
                Ticket = new MPSAuthTicket(response.Ticket, AccessToken.AccountIdentity ?? new AccountIdentity("Client", "Anonymous", null)) { TicketType = TicketType };
            }
        }
    }

    /// <summary>
    /// Asks the farm for a launch reference, which the client hands in later for the ticket of a launch.
    /// </summary>
    public class LaunchReferenceTransaction : NFuseAccessConditionTransaction {
        public LaunchReferenceTransaction(IOConfig ioConfig, MPSService mpsService) : base(ioConfig, mpsService) {
        }

        public AccessToken AccessToken { private get; set; }
        public string LaunchType { private get; set; }
        public string TicketTag { private get; set; }
        public int TimeToLive { private get; set; }
        public string DeviceIdentifier { private get; set; }
        public string SessionSharingKey { private get; set; }

        public string LaunchReference { get; private set; }

        public override void TransactImpl() {
            // A launch reference may be asked for without the user's identity.
            if (AccessToken != null) {
                CheckIntegratedAuthCapability(AccessToken);
            }
            var request = new TRequestLaunchRef {
                Credentials = AccessToken == null ? null : BuildCredentials(AccessToken),
                LaunchType = LaunchType,
                TicketTag = TicketTag,
                TimetoLive = TimeToLive,
                DeviceId = DeviceIdentifier,
                SessionSharingKey = SessionSharingKey,
                SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions)
            };
            var response = SendAndReceiveSingleNFuseMessage<TRequestLaunchRef, TResponseLaunchRef>(request, AccessToken);
            if (response.ErrorId != null || response.MPSError != null) {
                handleResponseError(response);
            }
            LaunchReference = response.LaunchRef;
        }
    }

    /// <summary>
    /// Asks the farm to assign a machine of a desktop group to the user; answers the assigned
    /// machine's host name.
    /// </summary>
    public class DesktopAssignmentTransaction : NFuseAccessConditionTransaction {
        public DesktopAssignmentTransaction(IOConfig ioConfig, MPSService mpsService) : base(ioConfig, mpsService) {
        }

        public AccessToken AccessToken { private get; set; }
        public string ClientName { private get; set; }
        public string ClientAddress { private get; set; }
        public string ClientAddressType { private get; set; }
        public string NameToAssign { private get; set; }
        public string DesktopDisplayName { private get; set; }
        public bool AppProtectionCapable { get; set; }

        public string DesktopHostName { get; private set; }

        public override void TransactImpl() {
            CheckIntegratedAuthCapability(AccessToken);
            var request = new TRequestDesktopAssignment {
                Name = new TName { AppName = NameToAssign },
                FName = DesktopDisplayName,
                Credentials = BuildCredentials(AccessToken),
                ClientName = ClientName,
                SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions)
            };
            if (ClientAddress != null && ClientAddressType != null) {
                request.ClientAddress = new TClientAddress { addresstype = ClientAddressType, ClientAddress = ClientAddress };
            }
            if (AppProtectionCapable) {
                var entry = new TSessionContextEntry { name = "Obrotro-AppProtection-Capable", SessionContextEntry = "True" };
                request.SessionContext = request.SessionContext ?? new TSessionContext();
                request.SessionContext.SessionContextEntry = (request.SessionContext.SessionContextEntry ?? new TSessionContextEntry[0])
                                                             .Concat(new[] { entry }).ToArray();
            }
            var response = SendAndReceiveSingleNFuseMessage<TRequestDesktopAssignment, TResponseDesktopAssignment>(request, AccessToken);
            if (response.ErrorId != null || response.MPSError != null) {
                handleResponseError(response);
            }
            DesktopHostName = response.DesktopHostName;
        }
    }
}
