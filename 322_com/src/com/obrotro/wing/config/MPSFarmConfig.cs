namespace com.obrotro.wing.config {
	using System;
	using System.Collections.Generic;
	using com.obrotro.wing.types;

	/// <summary>
	/// One farm of a site: its servers (connections, or service URLs for a store), its type and
	/// how failed servers, load balancing and tickets are handled.
	/// </summary>
	public class MPSFarmConfig {

		private readonly List<MPSConnectionConfig> connections = new List<MPSConnectionConfig>();
		private readonly List<string> serviceUrls = new List<string>();

		public MPSFarmConfig(string name) {
			this.Name = name;
			this.FarmType = FarmType.XenApp;
		}

		public string Name { get; private set; }

		public FarmType FarmType { get; set; }

		public IList<MPSConnectionConfig> Connections {
			get { return connections.AsReadOnly(); }
		}

		public IList<string> ServiceUrls {
			get { return serviceUrls.AsReadOnly(); }
		}

		public TimeSpan FailedServerBypassDuration { get; set; }

		public TimeSpan AllFailedBypassDuration { get; set; }

		public int MaxFailedServersPerRequest { get; set; }

		public bool UseLoadBalancing { get; set; }

		public TimeSpan TicketTimeToLive { get; set; }

		public TimeSpan RadeTicketTimeToLive { get; set; }

		public bool LegacyWorkspaceControl { get; set; }

		/// <summary>Launches log on with a ticket the farm issues in place of the user's credentials.</summary>
		public bool UseTicketing { get; set; } = true;

		public string RestrictPoPs { get; set; }

		public string Product { get; set; }

		public string FeedGuid { get; set; }

		public bool FTAEnabled { get; set; }

		/// <summary>The farm's servers are checked periodically in the background.</summary>
		public bool RunPeriodicHealthCheck { get; set; }

		public void addConnection(MPSConnectionConfig connection) {
			connections.Add(connection);
		}

		public void addServiceUrl(string serviceUrl) {
			serviceUrls.Add(serviceUrl);
		}
	}
}
