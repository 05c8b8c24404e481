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

		public string Server { get; private set; }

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
