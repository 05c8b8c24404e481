namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wi.types;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;
    using com.obrotro.wing.types;
    using com.obrotro.wing.util.leasing;
    using com.obrotro.xml.rt;
    using NFuseProtocol;

    /// <summary>
    /// Base for the NFuse protocol requests to a farm's XML service: sends one request to the
    /// NFuse script path of the service, checks the type of the answers and keeps the leasing
    /// status the service reports with them.
    /// </summary>
    public abstract class NFuseProtocolTransaction : ParsedTransaction, ILeasingStatusAwareTransaction {
        public static readonly string NfuseProtocolPath = "/scripts/wpnbr.dll";
        public static readonly string NfuseIntegratedProtocolPath = "/scripts/CtxIntegrated/wpnbr.dll";

        private const string LEASING_STATUS = "LeasingStatus";

        protected NFuseProtocolTransaction(IOConfig ioConfig, MPSService mpsService)
            : base(ioConfig,
                   mpsService.ConnectionConfig.Transport.ToString(),
                   mpsService.ConnectionConfig.Address.Host,
                   mpsService.ConnectionConfig.Address.Port,
                   NfuseProtocolPath,
                   NfuseIntegratedProtocolPath,
                   mpsService.ConnectionConfig.Address.Host,
                   mpsService.ConnectionConfig.SSLRelayPort,
                   mpsService.ConnectionConfig.ScopeGuid,
                   mpsService.ConnectionConfig.ServiceUrl,
                   mpsService.ConnectionConfig.XMLValidationEnabled,
                   mpsService.ConnectionConfig.XMLValidationSecret) {
            MPSService = mpsService;
        }

        protected MPSService MPSService { get; private set; }

        /// <summary>
        /// The leasing status of the last answer that reported one; null when none did.
        /// </summary>
        public LeasingStatus? LeasingStatus { get; private set; }

        protected override XmlMarshall getProtocolMarshaller() {
            return new NFuseProtocolMarshaller(NFuseDtd.currentVersionMajor, NFuseDtd.currentVersionMinor);
        }

        /// <summary>
        /// A token that asks for integrated authentication can only go to a service that offers it.
        /// </summary>
        protected void CheckIntegratedAuthCapability(AccessToken accessToken) {
            var supportsIntegrated = accessToken as SupportsIntegrated;
            if (supportsIntegrated != null && supportsIntegrated.UseIntegrated &&
                !CapabilitiesDiscoverer.discoverCapabilities(MPSService, ioConfig).Contains(MPSServiceCapabilityType.INTEGRATED_AUTHENTICATION)) {
                throw new WireException("CapabilityNotSupported", MPSServiceCapabilityType.INTEGRATED_AUTHENTICATION.ToString());
            }
        }

        /// <summary>
        /// Tokens that enumerate SIDs always send them; a password token that also holds SIDs sends
        /// them to a cloud server that takes ID credentials with a password.
        /// </summary>
        protected bool QueryServiceRequiresSids(AccessToken accessToken) {
            if (accessToken is SupportsSidEnumeration) {
                return true;
            }
            if (IsCloudServer && accessToken is PasswordBasedToken && accessToken is SIDBasedToken) {
                return CapabilitiesDiscoverer.discoverCapabilities(MPSService, ioConfig, accessToken)
                                             .Contains(MPSServiceCapabilityType.ID_CREDENTIALS_WITH_PASSWORD);
            }
            return false;
        }

        protected TCredentials BuildCredentials(AccessToken accessToken) {
            return AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, QueryServiceRequiresSids(accessToken), ScopeGuid);
        }

        protected TResponse SendAndReceiveSingleNFuseMessage<TRequest, TResponse>(TRequest request, AccessToken accessToken)
            where TRequest : XmlMessage where TResponse : class, XmlMessage {
            return CheckResponses<TResponse>(sendAndReceiveXmlMessage(request, accessToken)).Single();
        }

        protected async Task<TResponse> SendAndReceiveSingleNFuseMessageAsync<TRequest, TResponse>(TRequest request, AccessToken accessToken)
            where TRequest : XmlMessage where TResponse : class, XmlMessage {
            return CheckResponses<TResponse>(await sendAndReceiveXmlMessageAsync(request, accessToken)).Single();
        }

        protected IEnumerable<TResponse> SendAndReceiveMultipleNFuseMessages<TRequest, TResponse>(TRequest request, AccessToken accessToken)
            where TRequest : XmlMessage where TResponse : class, XmlMessage {
            return CheckResponses<TResponse>(sendAndReceiveXmlMessage(request, accessToken));
        }

        protected async Task<IEnumerable<TResponse>> SendAndReceiveMultipleNFuseMessagesAsync<TRequest, TResponse>(TRequest request, AccessToken accessToken)
            where TRequest : XmlMessage where TResponse : class, XmlMessage {
            return CheckResponses<TResponse>(await sendAndReceiveXmlMessageAsync(request, accessToken));
        }

        /// <summary>
        /// Every answer must be of the expected type; an answer of another type that carries an
        /// error id is raised as that error, anything else (or no answer) is bad syntax. The
        /// transport's answer array has empty slots after the answers it read; they are skipped.
        /// </summary>
        private List<TResponse> CheckResponses<TResponse>(XmlMessage[] responses) where TResponse : class, XmlMessage {
            if (responses == null || responses.All(response => response == null)) {
                throw new WireException("BadCharlotteSyntax");
            }
            var result = new List<TResponse>();
            foreach (var response in responses.Where(response => response != null)) {
                ReadLeasingStatus(response);
                var expected = response as TResponse;
                if (expected == null) {
                    if (response.getObjectField("ErrorId") is string) {
                        handleResponseError(response);
                    }
                    throw new WireException("BadCharlotteSyntax");
                }
                result.Add(expected);
            }
            return result;
        }

        private void ReadLeasingStatus(XmlMessage response) {
            switch (response.getObjectField(LEASING_STATUS) as string) {
                case NFuseDtd.LeasingStatus_working: LeasingStatus = wi.types.LeasingStatus.Working; break;
                case NFuseDtd.LeasingStatus_leasing: LeasingStatus = wi.types.LeasingStatus.Leasing; break;
                case NFuseDtd.LeasingStatus_pendingfailed: LeasingStatus = wi.types.LeasingStatus.PendingFailed; break;
                case NFuseDtd.LeasingStatus_failed: LeasingStatus = wi.types.LeasingStatus.Failed; break;
            }
        }
    }

    /// <summary>
    /// An NFuse request that sends the access conditions (session context) it is given.
    /// </summary>
    public abstract class NFuseAccessConditionTransaction : NFuseProtocolTransaction, AccessConditionTransaction {
        protected NFuseAccessConditionTransaction(IOConfig ioConfig, MPSService mpsService) : base(ioConfig, mpsService) {
        }

        public AccessConditions AccessConditions { protected get; set; }
    }

    /// <summary>
    /// Hands the leasing status a transaction received on to the tracker of its farm's services.
    /// </summary>
    public static class LeasingStatusAwareTransactionExtensions {
        public static void UpdateLeasingStatus(this ParsedTransaction transaction, LeasingStatusTracker<MPSService> tracker, MPSService service) {
            var status = (transaction as ILeasingStatusAwareTransaction)?.LeasingStatus;
            if (tracker != null && status.HasValue) {
                tracker[service] = status.Value;
            }
        }

        /// <summary>
        /// True when the transaction's service reported that it runs in leasing mode.
        /// </summary>
        public static bool IsLeasing(this ParsedTransaction transaction) {
            return (transaction as ILeasingStatusAwareTransaction)?.LeasingStatus == wi.types.LeasingStatus.Leasing;
        }
    }
}
