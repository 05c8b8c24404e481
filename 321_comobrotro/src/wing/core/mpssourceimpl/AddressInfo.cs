/*
 * Turns the raw address strings and their XMLAddressType tags from an XML service reply into
 * ServiceAddress values, all inside the constructor. Each address goes through ToServiceAddress.
 * The four UDP addresses then also go through EnsureHost with the host of the parsed server
 * address. Only ZoneUid, ZoneName, RendezvousEnabled and VdaAuthInfo can change after
 * construction.
 */
using System;
using com.obrotro.wing.config;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// This class represents the addresses and additional data an XML service utilizes
    /// to decode addresses.
    /// </summary>
    public sealed class AddressInfo
    {
        #region Constructors

        /// <summary> 
        /// Constructor
        /// 
        /// This constructor also does all CGP address parsing work.
        /// </summary>
        public AddressInfo(string serverAddress, XMLAddressType serverAddressType, string sslRelayAddress, XMLAddressType sslRelayAddressType,
            string ticketTag, string cgpAddress, XMLAddressType cgpAddressType, MPSConnectionConfig connection, string webSocketPort, XMLUdpAddressPreference udpAddressPreference,
            string udpCgpAddress, XMLAddressType udpCgpAddressType, string udpDtlsAddress, XMLAddressType udpDtlsAddressType,
            string udpIcaAddress, XMLAddressType udpIcaAddressType, string udpWebSocketAddress, XMLAddressType udpWebSocketAddressType, bool rendezvousEnabled)
        {
            // The server address is parsed first because its host is handed to every UDP address
            // below; a null server address or type leaves that host null.
            var tmpServerAddress = ToServiceAddress(serverAddress, serverAddressType);

            ServerAddress = tmpServerAddress;
            SSLRelayAddress = ToServiceAddress(sslRelayAddress, sslRelayAddressType);
            TicketTag = ticketTag;
            CGPAddress = ToServiceAddress(cgpAddress, cgpAddressType);
            Connection = connection;
            WebSocketPort = webSocketPort;
            // The preference crosses between the two enum types by name, through the text of the
            // XML value.
            UDPAddressPreference = UdpAddressPreference.FromString(udpAddressPreference.ToString());

            var expectedHost = tmpServerAddress != null ? tmpServerAddress.Host : null;
            // A UDP address that is present is passed with the server host to EnsureHostSpecified;
            // an absent one stays null. A PORT-type entry such as "3224" reaches this step as a
            // ServiceAddress with a null host.
            CGPUDPAddress = EnsureHost(ToServiceAddress(udpCgpAddress, udpCgpAddressType), expectedHost);
            DTLSUDPAddress = EnsureHost(ToServiceAddress(udpDtlsAddress, udpDtlsAddressType), expectedHost);
            ServerUDPAddress = EnsureHost(ToServiceAddress(udpIcaAddress, udpIcaAddressType), expectedHost);
            WebSocketUDPAddress = EnsureHost(ToServiceAddress(udpWebSocketAddress, udpWebSocketAddressType), expectedHost);
            RendezvousEnabled = rendezvousEnabled;
        }

        #endregion

        #region Properties

        public ServiceAddress ServerAddress { get; private set; }
        public ServiceAddress SSLRelayAddress { get; private set; }
        public string TicketTag { get; private set; }
        public ServiceAddress CGPAddress { get; private set; }
        public string WebSocketPort { get; private set; }
        public string ZoneUid { get; set; }
        public string ZoneName { get; set; }
        public bool RendezvousEnabled { get; set; }
        public string VdaAuthInfo { get; set; }
        public MPSConnectionConfig Connection { get; private set; }
        public UdpAddressPreference UDPAddressPreference { get; private set; }
        public ServiceAddress ServerUDPAddress { get; private set; }
        public ServiceAddress CGPUDPAddress { get; private set; }
        public ServiceAddress DTLSUDPAddress { get; private set; }
        public ServiceAddress WebSocketUDPAddress { get; private set; }

        #endregion

        #region Helpers

        /// <summary>
        /// The parse is chosen by comparing the type's string form with each known XMLAddressType.
        /// A null address or type gives null, and an unrecognized type falls back to the plain-name
        /// form used for DNS.
        /// </summary>
        private static ServiceAddress ToServiceAddress(string addr, XMLAddressType addrType)
        {
            if (addr == null || addrType == null) {
                return null;
            }
            string addrTypeName = addrType.ToString();
            if (addrTypeName == XMLAddressType.DNS.ToString()) {
                return new ServiceAddress(addr);
            }
            if (addrTypeName == XMLAddressType.IPv4.ToString()) {
                var ipv4Address = new IPv4Address(addr);
                return new ServiceAddress(ipv4Address);
            }
            
            if (addrTypeName == XMLAddressType.DNS_PORT.ToString() || addrTypeName == XMLAddressType.IPv4_PORT.ToString()) {
                // Strip port
                int semiColumnIndex = addr.LastIndexOf(":");
                // The split is at the last colon, so bracketed IPv6 works: "[fe80::1]:2598" gives
                // "[fe80::1]", which becomes "fe80::1" after the bracket strip, with port 2598.
                // "host.example:443" gives "host.example" and 443.
                string serviceAddr = addr.Substring(0, semiColumnIndex);
                if (serviceAddr.StartsWith("[") && serviceAddr.EndsWith("]")) {
                    // It's an IPv6 address enclosed in brackets. Strip them out
                    serviceAddr = serviceAddr.Substring(1, serviceAddr.Length - 2);
                }
                var portStr = addr.Substring(semiColumnIndex + 1);
                try {
                    // The port must fit an unsigned 16-bit value. "70000" overflows and "abc"
                    // fails to parse; either becomes an ArgumentException carrying the port text
                    // and the whole address.
                    var port = UInt16.Parse(portStr);
                    return new ServiceAddress(serviceAddr, port);
                } catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException) {
                    throw new ArgumentException("Tried and failed to parse the port number: "+portStr+ "taken from server address: "+addr);
                }
            }

	        if (addrTypeName == XMLAddressType.PORT.ToString())	{

		        try {
		        	// A PORT entry is only a number, so the address gets a null host, and the text
		        	// is parsed as a signed int.
		        	return new ServiceAddress(null, int.Parse(addr));
		        } catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException) {
		        	throw new ArgumentException("Tried and failed to parse the port number: "+addr);
		        }
	        }
        	
	        return new ServiceAddress(addr);
        }

        private ServiceAddress EnsureHost(ServiceAddress address, string host) {
            if (address == null) {
                return null;
            }
            return address.EnsureHostSpecified(host);
        }

        #endregion
    }
}
