namespace com.obrotro.wi.config
{
    using System.Collections.Generic;
    using com.obrotro.wing;
    using com.obrotro.wing.config;
    using com.obrotro.wing.core;

    /// <summary>
    /// Represents a single gateway configuration
    /// </summary>
    public class GatewayConfiguration
    {
        /// <summary>
        /// Gets or sets the name of the gateway
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the address of the gateway.
        /// </summary>
        public string Address { get; set; }
        
        /// <summary>
        /// Gets or sets a list of host and port objects that define the address and port of the gateway.
        /// The port number in each item in the list applies to that specific address.
        /// </summary>
        public List<HostAndPort> HostsAndPorts { get; set; }
        
        /// <summary>
        /// Gets or sets the secure ticket authority for this gateway
        /// </summary>
        public STAGroup StaGroup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether session reliability is enabled or not.
        /// </summary>
        public bool EnableSessionReliability { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether two tickets are used or not.
        /// </summary>
        public bool UseTwoTickets { get; set; }


        /// <summary>
        /// Gets or sets certificate thumbprints given by admin for STA or CallBack Uri communication trust
        /// </summary>
        public List<string> CertificateTrustThumbprints { get; set; }
    }
}
