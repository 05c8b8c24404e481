/*
 * Powers off a machine through the machine-control protocol. Callers set the write-only input
 * properties before transacting. The synchronous and asynchronous paths share BuildRequest and
 * ProcessResponseMessage and differ only in how the send is awaited. BuildRequest turns the access
 * token into credentials and the access conditions into a session context. It asks
 * QueryServiceRequiresSids whether SIDs are needed, which may run capability discovery against the
 * MPSService. Only the first reply is inspected.
 */
using System;
using System.Collections.Generic;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.xml.rt;
using System.Threading.Tasks;

namespace com.obrotro.wing.core.xmlclient.transactions.machinecontrol
{
	public class MachinePowerOffTransaction : MachineControlProtocolTransaction, AccessConditionTransaction
    {
        private readonly AccessToken accessToken;

        public MachinePowerOffTransaction(IOConfig ioConfig, AccessToken accessToken, MPSService mpsService)
            : base(ioConfig, mpsService)
        {
            // A null token is rejected at construction, so later steps can use accessToken without
            // a check.
            if ( accessToken == null )
                throw new InternalException(InternalException.ErrorId_InternalError);
            this.accessToken = accessToken;
        }

        // publicly-visible inputs
        public string DesktopDisplayName { private get; set; }
        /// <summary>
        /// These setters are public while the getters are private, so values flow in only; unset
        /// properties are sent as null.
        /// </summary>
        public string ClientName { private get; set; }
        public string ClientAddress { private get; set; }
        public string ClientAddressType { private get; set; }
        public string MachineName {private get;set;}
	    public AccessConditions AccessConditions { protected get; set; }

        public override void TransactImpl()
        {
            var request = BuildRequest();
            // Uses the token overload, because the one-argument overload throws in
            // MachineControlProtocolTransaction.
            var responses = sendAndReceiveXmlMessage(request, accessToken);
            ProcessResponseMessage(responses[0]);
        }

        public override async Task TransactImplAsync()
        {
            var request = BuildRequest();
            var responses = await sendAndReceiveXmlMessageAsync(request, accessToken);
            // Only the first reply is read, as in the synchronous path.
            ProcessResponseMessage(responses[0]);
        }

        private MachineControlProtocol.TRequestPowerOffMachine BuildRequest()
        {
            var xmlRequest = new MachineControlProtocol.TRequestPowerOffMachine()
            {
                Credentials = AccessTokenConverter.accessTokenToMachineControlCredentials(accessToken, QueryServiceRequiresSids(), ScopeGuid),
                SessionContext = AccessConditionsConverter.accessConditionsToMachineControlSessionContext(AccessConditions),
                MachineName = this.MachineName,
                ClientName = this.ClientName
            };

            // The client address element is sent only when both address and type are set; setting
            // just one leaves it out.
            if (ClientAddress != null && ClientAddressType != null)
            {
                xmlRequest.ClientAddress = new MachineControlProtocol.TClientAddress()
                {
                    addresstype = this.ClientAddressType,
                    ClientAddress = this.ClientAddress
                };
            }
            return xmlRequest;
        }

        /// <summary>
        /// Returns true for tokens that implement SupportsSidEnumeration. On a cloud server it also
        /// returns true for a token that is both PasswordBasedToken and SIDBasedToken, but only if
        /// discovery lists ID_CREDENTIALS_WITH_PASSWORD. In every other case it returns false.
        /// </summary>
        protected bool QueryServiceRequiresSids()
        {
            bool querySIDs = false;

            if (accessToken is SupportsSidEnumeration)
            {
                querySIDs = true;
            }
            else if (IsCloudServer && accessToken is PasswordBasedToken && accessToken is SIDBasedToken)
            {
                // Discovery runs on each call, so each BuildRequest for such a token repeats it.
                List<MPSServiceCapabilityType> capList = CapabilitiesDiscoverer.discoverCapabilities(MPSService, ioConfig, accessToken, null);
                querySIDs = capList.Contains(MPSServiceCapabilityType.ID_CREDENTIALS_WITH_PASSWORD);
            }
            return querySIDs;
        }

        private void ProcessResponseMessage(XmlMessage xmlResponse)
        {
            if (xmlResponse is MachineControlProtocol.TResponsePowerOffMachine)
            {
                var xmlCastResponse = (MachineControlProtocol.TResponsePowerOffMachine) xmlResponse;
                if (xmlCastResponse.ErrorId != null )
                {
                    string[] arguments = null;
                    // For these two ids the message gets the user identity and desktop name; the
                    // display name falls back to MachineName, so with no display name and machine
                    // "M1" the arguments are the user and "M1".
                    if (xmlCastResponse.ErrorId.Equals(MachineControlDtd.ErrorId_timed_out) || xmlCastResponse.ErrorId.Equals(MachineControlDtd.ErrorId_in_maintenance_mode))
                    {
                        string desktopName = DesktopDisplayName ?? MachineName;
                        arguments = new string[] {this.accessToken.UserIdentity, desktopName};
                    }
                    handleResponseError(xmlResponse, arguments);
                    // Returns so the ErrorValue check below is skipped once an ErrorId has been
                    // handled.
                    return;
                }
                if (xmlCastResponse.ErrorValue != null )
                {
                    // Addresses backward compatibility error XIVA #0405656 with old DDC allowing the do not exist machines to power off
                    handleResponseError(xmlResponse);
                }
            }
            else if (xmlResponse is MachineControlProtocol.TResponseError)
            {
                // Protocol-level error replies go to the shared base handler without extra
                // arguments.
                handleResponseError(xmlResponse);
            }
            else
                throw new WireException("BadCharlotteSyntax");
        }
    }
}
