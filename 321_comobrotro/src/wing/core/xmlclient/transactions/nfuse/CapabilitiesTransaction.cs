/*
 * Sends an empty capabilities request with the access token and replaces the Capabilities list
 * with the capabilities the service reports. The sync and async paths differ only in the send call
 * and share the same parsing.
 */
namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.core.mpssource;
    using NFuseProtocol;

    public class CapabilitiesTransaction : NFuseProtocolTransaction {
        private readonly AccessToken accessToken;

        public CapabilitiesTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken) : base(ioConfig, mpsService) {
            this.accessToken = accessToken;
            // Starts empty, so callers get an empty list rather than null if the transaction has
            // not run.
            Capabilities = new List<MPSServiceCapabilityType>();
        }

        public List<MPSServiceCapabilityType> Capabilities { get; private set; }

        public override void TransactImpl() {
            var request = new TRequestCapabilities();
            var response = SendAndReceiveSingleNFuseMessage<TRequestCapabilities, TResponseCapabilities>(request, accessToken);
            ParseResponse(response);
        }

        public override async Task TransactImplAsync() {
            var request = new TRequestCapabilities();
            var response = await SendAndReceiveSingleNFuseMessageAsync<TRequestCapabilities, TResponseCapabilities>(request, accessToken);
            ParseResponse(response);
        }

        private void ParseResponse(TResponseCapabilities response) {
            if (response.CapabilityId != null) {
                // Null entries are removed before parsing, and IDs that Parse maps to null are
                // removed after it. If CapabilityId is null, the earlier list is kept.
                Capabilities = response.CapabilityId.Where(cap => cap != null)
                                                    .Select(cap => MPSServiceCapabilityType.Parse(cap.CapabilityId))
                                                    .Where(cap => cap != null)
                                                    .ToList();
            }
        }
    }
}
