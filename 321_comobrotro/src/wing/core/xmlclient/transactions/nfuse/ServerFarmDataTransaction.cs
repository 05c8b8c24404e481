/*
 * Asks the server for farm names and zone IDs, either synchronously or asynchronously, and both
 * paths share the same request and parsing. Parsing picks connector zones when any exist.
 * Otherwise it falls back to broker zones that are not primary and marks cloud outage mode when at
 * least one of those is found.
 */
using com.obrotro.authentication.tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core.mpssource;
using com.obrotro.xml.rt;
using com.obrotro.wing.core.xmlclient.types;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse
{
    public class ServerFarmDataTransaction : NFuseProtocolTransaction
    {
        /// <summary>
        /// Each of these properties is set only when its part of the response is present, so a call
        /// that lacks that part leaves the earlier value, or null, in place.
        /// </summary>
        public List<string> FarmNames { get; private set; }
        public List<string> FarmZoneIds { get; private set; }
        public bool InCloudOutageMode { get; private set; }
        private readonly AccessToken accessToken;

        public ServerFarmDataTransaction(IOConfig ioConfig, MPSService mpsService, AccessToken accessToken)
            : base(ioConfig, mpsService)
        {
            this.accessToken = accessToken;
        }

        public override void TransactImpl()
        {
            var request = CreateRequest();
            var response = SendAndReceiveSingleNFuseMessage<NFuseProtocol.TRequestServerFarmData, NFuseProtocol.TResponseServerFarmData>(request, accessToken);
            ParseResponse(response);
        }

        public override async System.Threading.Tasks.Task TransactImplAsync()
        {
            var request = CreateRequest();
            var response = await SendAndReceiveSingleNFuseMessageAsync<NFuseProtocol.TRequestServerFarmData, NFuseProtocol.TResponseServerFarmData>(request, accessToken);
            ParseResponse(response);
        }

        private NFuseProtocol.TRequestServerFarmData CreateRequest()
        {
            var request = new NFuseProtocol.TRequestServerFarmData();
            request.Nil = "";
            return request;
        }

        private void ParseResponse(NFuseProtocol.TResponseServerFarmData response)
        {
            if (response.ErrorId != null || response.MPSError != null)
                handleResponseError(response);

            if (response.ServerFarmData != null)
                FarmNames = response.ServerFarmData.Select(sd => sd.ServerFarmName).ToList();

            // When FarmZone is null, FarmZoneIds and InCloudOutageMode stay as they were.
            if (response.FarmZone != null)
            {
                // Any connector zone takes priority, so only connector zone IDs are listed and
                // outage mode is cleared.
                var hasZoneWithConnector = response.FarmZone.Any(fz => fz.isConnectorZone);
                if (hasZoneWithConnector)
                {
                    FarmZoneIds = response.FarmZone.Where(fz => fz.isConnectorZone).Select(fz => fz.ZoneUid).ToList();
                    InCloudOutageMode = false;
                }
                else
                {
                    // With no connector zone, for example a primary broker zone plus a broker zone
                    // Z2, the list is [Z2] and outage mode is true. A lone primary broker zone
                    // gives an empty list and false.
                    FarmZoneIds = response.FarmZone.Where(fz => fz.isBrokerZone && !fz.isPrimaryZone).Select(fz => fz.ZoneUid).ToList();
                    InCloudOutageMode = !CollectionUtils.IsNullOrEmpty(FarmZoneIds);
                }
            }
        }
    }
}
