/*
 * A plain data holder with no logic, grouping the service addresses, access token, application
 * name and flags that travel together; every property is settable and starts as null or false.
 */
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core
{
    public class STATicketData
    {
        public ServiceAddress IcaServerAddress { get; set; }
        public ServiceAddress CgpServerAddress { get; set; }
        public ServiceAddress CgpIcaServerAddress { get; set; }
        public ServiceAddress SslRelayAddress { get; set; }
        public ServiceAddress UdpIcaServerAddress { get; set; }
        public ServiceAddress UdpCgpServerAddress { get; set; }
        public ServiceAddress UdpCgpIcaServerAddress { get; set; }
        public ServiceAddress UdpHtmlServerAddress { get; set; }
        public ServiceAddress UdpDtlsServerAddress { get; set; }
        public AccessToken Token { get; set; }
        public string ApplicationName { get; set; }
        public bool UseSessionReliability { get; set; }
        public bool UseTwoTickets { get; set; }
        /// <summary>
        /// Nullable, so null is a third state distinct from both true and false.
        /// </summary>
        public bool? RendezvousEnabled { get; set; }
    }
}
