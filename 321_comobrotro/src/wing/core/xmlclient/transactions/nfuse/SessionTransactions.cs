namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;
    using com.obrotro.xml.rt;
    using NFuseProtocol;

    /// <summary>
    /// Base of the requests about a user's sessions on one client device (workspace control): the
    /// user's credentials, the device and the server and client types of the sessions.
    /// </summary>
    public abstract class UserSessionsTransaction : NFuseAccessConditionTransaction {
        protected UserSessionsTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, string deviceId,
                                          string clientName, string clientType, string serverType) : base(ioConfig, mpsService) {
            AccessToken = accessToken;
            DeviceId = deviceId;
            ClientName = clientName;
            ClientType = clientType;
            ServerType = serverType;
        }

        protected AccessToken AccessToken { get; private set; }
        protected string DeviceId { get; private set; }
        protected string ClientName { get; private set; }
        protected string ClientType { get; private set; }
        protected string ServerType { get; private set; }

        /// <summary>
        /// The tickets the client holds for the sessions; the farm invalidates them with the sessions.
        /// </summary>
        public List<TicketData> TicketsAndTagsToInvalidate { private get; set; }

        protected TTickets BuildTickets() {
            if (TicketsAndTagsToInvalidate == null || TicketsAndTagsToInvalidate.Count == 0) {
                return null;
            }
            return new TTickets { Ticket = TicketsAndTagsToInvalidate.Select(t => new TTicket { tag = t.Tag, Ticket = t.Ticket }).ToArray() };
        }

        protected void Fill(TRequestUserSessions request) {
            request.Credentials = BuildCredentials(AccessToken);
            request.ClientName = ClientName;
            request.DeviceId = DeviceId;
            request.ServerType = new[] { ServerType };
            request.ClientType = new[] { ClientType };
            request.Tickets = BuildTickets();
            request.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);
        }

        protected void CheckResponse(XmlMessage response) {
            if (response.getObjectField("ErrorId") != null || response.getObjectField("MPSError") != null) {
                handleResponseError(response);
            }
        }
    }

    /// <summary>
    /// Logs off the user's sessions on the farm.
    /// </summary>
    public class LogoffTransaction : UserSessionsTransaction {
        public LogoffTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, string deviceId, string clientName,
                                 string clientType, string serverType)
            : base(ioConfig, mpsService, accessToken, deviceId, clientName, clientType, serverType) {
        }

        public override void TransactImpl() {
            CheckResponse(SendAndReceiveSingleNFuseMessage<TRequestLogoffUserSessions, TResponseLogoffUserSessions>(BuildRequest(), AccessToken));
        }

        public override async Task TransactImplAsync() {
            CheckResponse(await SendAndReceiveSingleNFuseMessageAsync<TRequestLogoffUserSessions, TResponseLogoffUserSessions>(BuildRequest(), AccessToken));
        }

        private TRequestLogoffUserSessions BuildRequest() {
            CheckIntegratedAuthCapability(AccessToken);
            var request = new TRequestLogoffUserSessions();
            Fill(request);
            return request;
        }
    }

    /// <summary>
    /// Disconnects the user's sessions on the farm.
    /// </summary>
    public class DisconnectTransaction : UserSessionsTransaction {
        public DisconnectTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, string deviceId, string clientName,
                                     string clientType, string serverType)
            : base(ioConfig, mpsService, accessToken, deviceId, clientName, clientType, serverType) {
        }

        public override void TransactImpl() {
            CheckResponse(SendAndReceiveSingleNFuseMessage<TRequestDisconnectUserSessions, TResponseDisconnectUserSessions>(BuildRequest(), AccessToken));
        }

        public override async Task TransactImplAsync() {
            CheckResponse(await SendAndReceiveSingleNFuseMessageAsync<TRequestDisconnectUserSessions, TResponseDisconnectUserSessions>(BuildRequest(), AccessToken));
        }

        private TRequestDisconnectUserSessions BuildRequest() {
            CheckIntegratedAuthCapability(AccessToken);
            var request = new TRequestDisconnectUserSessions();
            Fill(request);
            return request;
        }
    }

    /// <summary>
    /// Asks the farm for the user's sessions that the client can reconnect to: the disconnected ones,
    /// and the active ones too when all sessions are asked for.
    /// </summary>
    public class ReconnectTransaction : UserSessionsTransaction {
        private readonly bool requestAllSessions;

        public ReconnectTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken, string deviceId, string clientName,
                                    string clientType, string serverType, bool requestAllSessions, bool includeCurrentEndpointSessions)
            : base(ioConfig, mpsService, accessToken, deviceId, clientName, clientType, serverType) {
            this.requestAllSessions = requestAllSessions;
            // includeCurrentEndpointSessions (a random device id sent to a service that takes one) has no
            // field in the request message, so it is not sent.
            ReconnectAppData = new List<App>();
        }

        public string ClientAddress { private get; set; }
        public string ClientAddressType { private get; set; }
        public bool AppProtectionCapable { get; set; }

        /// <summary>The sessions found, one App each.</summary>
        public List<App> ReconnectAppData { get; private set; }

        /// <summary>
        /// True when the farm answered with sessions and an error beside them: it could not reach
        /// every server that may hold a session of the user.
        /// </summary>
        public bool WorkspaceControlPartialFailure { get; private set; }

        public override void TransactImpl() {
            HandleResponses(SendAndReceiveMultipleNFuseMessages<TRequestReconnectSessionData, TResponseReconnectSessionData>(BuildRequest(), AccessToken));
        }

        public override async Task TransactImplAsync() {
            HandleResponses(await SendAndReceiveMultipleNFuseMessagesAsync<TRequestReconnectSessionData, TResponseReconnectSessionData>(BuildRequest(), AccessToken));
        }

        private TRequestReconnectSessionData BuildRequest() {
            CheckIntegratedAuthCapability(AccessToken);
            var request = new TRequestReconnectSessionData {
                Credentials = BuildCredentials(AccessToken),
                ClientName = ClientName,
                DeviceId = DeviceId,
                ServerType = new[] { ServerType },
                ClientType = new[] { ClientType },
                SessionType = requestAllSessions ? new[] { "disconnected", "active" } : new[] { "disconnected" },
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
            return request;
        }

        private void HandleResponses(IEnumerable<TResponseReconnectSessionData> responses) {
            foreach (var response in responses) {
                var sessions = (response.AppDataSet ?? new TAppDataSet[0]).Where(set => set != null && set.AppDataList != null)
                                                                          .SelectMany(set => set.AppDataList).Where(app => app != null).ToList();
                if (response.ErrorId != null || response.MPSError != null) {
                    if (sessions.Count == 0) {
                        handleResponseError(response);
                    }
                    WorkspaceControlPartialFailure = true;
                }
                foreach (var appData in sessions) {
                    var zones = appData.Zone == null || appData.Zone.Length == 0 ? null : appData.Zone.Select(zone => zone.ZoneUid).ToList();
                    ReconnectAppData.Add(new App(appData.InName, appData.FName ?? appData.InName, appData.HostId?.HostId, appData.HostId?.type,
                                                 appData.SessionId, appData.ServerType, zones));
                }
            }
        }
    }
}
