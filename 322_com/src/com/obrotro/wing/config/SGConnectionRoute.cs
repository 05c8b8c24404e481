namespace com.obrotro.wing.config {
	using com.obrotro.wing.core;

	/// <summary>
	/// A route through a secure gateway: the gateway's server and port, the ticket authority
	/// client that issues tickets for it, and the route the gateway itself takes to the servers.
	/// </summary>
	public class SGConnectionRoute : ConnectionRoute {

		public SGConnectionRoute(string server, int? port, IStaClient staClient) {
			this.Server = server;
			this.Port = port;
			this.StaClient = staClient;
			this.InternalRoute = new SimpleConnectionRoute { UseAlternateAddress = false };
		}

		/// <summary>A route through a gateway found at launch (by its SSL proxy host).</summary>
		public SGConnectionRoute(HostAndPort sslProxyHost, IStaClient staClient)
			: this(sslProxyHost.Host, sslProxyHost.Port, staClient) {
		}

		public string Server { get; private set; }

		/// <summary>The gateway's host, as clients connect to it.</summary>
		public string GatewayAddress {
			get { return Server; }
		}

		/// <summary>The gateway's port; 443 when the configuration names none.</summary>
		public int GatewayPort {
			get { return Port ?? 443; }
		}

		/// <summary>Null when the configuration names no port.</summary>
		public int? Port { get; private set; }

		public IStaClient StaClient { get; private set; }

		public bool UseSessionReliability { get; set; }

		public bool UseTwoTickets { get; set; }

		/// <summary>How the gateway reaches the servers (normal, alternate or translated).</summary>
		public ConnectionRoute InternalRoute { get; set; }

		public bool UseAlternateAddress {
			get { return InternalRoute.UseAlternateAddress; }
		}

		public void GetAddressTranslators(out ConnectionRouteExtensions.AddressTranslator icaTranslator, out ConnectionRouteExtensions.AddressTranslator cgpTranslator) {
			InternalRoute.GetAddressTranslators(out icaTranslator, out cgpTranslator);
		}
	}
}
