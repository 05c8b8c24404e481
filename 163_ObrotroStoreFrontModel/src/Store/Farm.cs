using System.ComponentModel;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// Represents a farm definition within the StoreFront Store service
    /// </summary>
    [Description("A .NET class representing the configuration of a Farm in StoreFront Store service")]
    public class Farm : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        private StoreService parentService;

        /// <summary>
        /// Farm Constructor
        /// </summary>
        /// <param name="farmName">The name of the farm to create</param>
        public Farm(string farmName)
        {
            Servers = new Servers();
            FarmName = farmName;
            // Default ports: 443 for SSL relay and 80 for HTTP.
            SSLRelayPort = 443;
            Port = 80;
            // 0 means the farm is not bypassed when all its servers fail; failed servers are
            // bypassed for 60 seconds.
            this.AllFailedBypassDuration = 0;
            this.BypassDuration = 60;
            this.TicketTimeToLive = 100;
            this.RadeTicketTimeToLive = 100;
            this.MaxFailedServersPerRequest = 0;
            this.Zones = new Zones();
            this.ServiceUrls = new ServiceUrls();
            // The secret starts as an empty string, not null.
            this.XMLValidationSecret = "";

        }

        /// <summary>
        /// Gets the FarmName
        /// </summary>
        public string FarmName { get; private set; }

        /// <summary>
        /// The HTTP port number to connect to on the Servers defined within this farm. The default is 80
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// The HTTPS port number to connect to on the servers within this Farm. The default value is 443
        /// </summary>
        public int SSLRelayPort { get; set; }

        /// <summary>
        /// Gets or Sets the protocol to be used when contacting the Farm's servers
        /// </summary>
        public StoreFront.Model.Store.TransportType TransportType { get; set; }

        /// <summary>
        /// Set to true if StoreFront is to attempt to load-balance requests to servers in this farm
        /// </summary>
        public bool LoadBalance { get; set; }

        /// <summary>
        /// Gets or sets the XML Validation Enabled flag. Set to true if XmlValidation should be performed accessing XenApp Servers
        /// </summary>
        public bool XMLValidationEnabled { get; set; }

        /// <summary>
        /// Gets or sets the secret used to validate XMLTrafic between StoreFront and XenApp. The value must match that configured
        /// in XenApp.
        /// </summary>
        public string XMLValidationSecret { get; set; }

        /// <summary>
        /// Gets or sets the FarmType of farm. XenApp or RalveVan.
        /// </summary>
        public Obrotro.StoreFront.Model.Store.FarmType FarmType { get; set; }

        /// <summary>
        /// Represents a list of servers contacted to resolve farm resources
        /// </summary>
        public Servers Servers { get; private set; }

        /// <summary>
        /// Represents the list of service urls uses by this farm
        /// </summary>
        public ServiceUrls ServiceUrls { get; private set; }
        
        /// <summary>
        /// number of seconds a farm will be bypassed before being retried if all servers are marked down. if zero, farm will not be bypassed
        /// </summary>
        public int AllFailedBypassDuration { get; set; }

        /// <summary>
        /// number of seconds a server will be bypassed after failure to respond to request
        /// </summary>
        public int BypassDuration { get; set; }

        /// <summary>
        /// the number of seconds that tickets issued by the Web Interface Server used by the site are valid. 
        /// </summary>
        public int TicketTimeToLive { get; set; }

        /// <summary>
        /// thenumber of seconds that tickets issued for Web Client content redirection are valid.
        /// </summary>
        public int RadeTicketTimeToLive { get; set; }

        /// <summary>
        /// Maximum number of times to attempt to connect to a Farm's XenApp servers
        /// </summary>
        public int MaxFailedServersPerRequest { get; set; }

        /// <summary>
        /// A list of Zone names this farm is a member of
        /// </summary>
        public Zones Zones { get; private set; }

        /// <summary>
        /// Reserved
        /// </summary>
        public string Product { get; set; }


        /// <summary>
        /// Gets or Sets a list of Zones that this farm supports. SF will 
        /// prevent access to resources from this farm, if resources are 
        /// requested within zone this farm does not support. A null value
        /// implies the farm supports all zones
        /// </summary>
        public string RestrictPoPs { get; set; }

        /// <summary>
        /// Gets or Sets the Guid given this represented Farm in the feed
        /// </summary>
        public string FarmGuid { get; set; }

        /// <summary>
        /// Gets or Sets the Guid of the FeedGenerator represented by this feed
        /// </summary>
        public string FeedGuid { get; set; }

        /// <summary>
        /// Setting the parent also sets it on Servers, so the two stay in step.
        /// </summary>
        internal StoreService ParentService
        {
            get { return parentService; }
            set
            {
                this.parentService = value;
                Servers.ParentService = value;
            }
        }

        /// <summary>
        /// ParentService is not copied, so the clone stays detached until someone attaches it.
        /// </summary>
        public Farm Clone()
        {
            var c = new Farm(FarmName)
            {
                AllFailedBypassDuration = AllFailedBypassDuration,
                BypassDuration = BypassDuration,
                FarmType = FarmType,
                LoadBalance = LoadBalance,
                Port = Port,
                SSLRelayPort = SSLRelayPort,
                Servers = Servers.Clone(),
                TransportType = TransportType,
                TicketTimeToLive = TicketTimeToLive,
                RadeTicketTimeToLive = RadeTicketTimeToLive,
                MaxFailedServersPerRequest = MaxFailedServersPerRequest,
                Zones = this.Zones.Clone(),
                RestrictPoPs = this.RestrictPoPs,
                Product = this.Product,
                ServiceUrls = this.ServiceUrls.Clone(),
                FarmGuid = this.FarmGuid,
                FeedGuid = this.FeedGuid,
                XMLValidationEnabled = this.XMLValidationEnabled,
                XMLValidationSecret = this.XMLValidationSecret

            };
            return c;
        }
    }
}
