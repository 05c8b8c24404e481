namespace com.obrotro.wing.config {
	using System;
	using com.obrotro.wing.types;

	/// <summary>
	/// How one server of a farm is reached: its address and XML service port, or a service URL,
	/// the transport and the XML service's validation settings.
	/// </summary>
	public class MPSConnectionConfig {

		public MPSConnectionConfig(string name) {
			this.Name = name;
		}

		/// <summary>
		/// A copy of the template's settings (the farm's shared settings) for one more server.
		/// </summary>
		public MPSConnectionConfig(MPSConnectionConfig template) {
			this.Name = template.Name;
			this.host = template.host;
			this.Port = template.Port;
			this.SSLRelayPort = template.SSLRelayPort;
			this.Transport = template.Transport;
			this.ScopeGuid = template.ScopeGuid;
			this.XMLValidationEnabled = template.XMLValidationEnabled;
			this.XMLValidationSecret = template.XMLValidationSecret;
			this.ServiceUrl = template.ServiceUrl;
		}

		public string Name { get; private set; }

		private string host;

		/// <summary>
		/// The server and its XML service port; setting an address with a port sets the port too.
		/// </summary>
		public ServiceAddress Address {
			get { return new ServiceAddress(host, Port); }
			set {
				host = value == null ? null : value.Host;
				if (value != null && !value.HasUnspecifiedPort) {
					Port = value.Port;
				}
			}
		}

		public int Port { get; set; }

		public int SSLRelayPort { get; set; }

		public XMLServiceTransport Transport { get; set; }

		public string ScopeGuid { get; set; }

		public bool XMLValidationEnabled { get; set; }

		public string XMLValidationSecret { get; set; }

		public string ServiceUrl { get; set; }

		/// <summary>
		/// Takes "server" or "server:port"; a port given here replaces the farm's port.
		/// </summary>
		public void SetAddressFromString(string address) {
			int colon = address.LastIndexOf(':');
			if (colon < 0) {
				this.host = address;
				return;
			}
			this.host = address.Substring(0, colon);
			this.Port = int.Parse(address.Substring(colon + 1));
		}

		/// <summary>The server's host name (of the service URL when one is set).</summary>
		public string GetHostName() {
			Uri uri;
			return ServiceUrl != null && Uri.TryCreate(ServiceUrl, UriKind.Absolute, out uri) ? uri.Host : host;
		}

		/// <summary>Where the service is, for messages: its URL, or its host and port.</summary>
		public string GetFriendlyLocationString() {
			return ServiceUrl ?? Address.ToString();
		}

		/// <summary>
		/// True for an absolute http or https URL.
		/// </summary>
		public static bool IsValidServiceUrl(string value) {
			Uri uri;
			return value != null && Uri.TryCreate(value.Trim(), UriKind.Absolute, out uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}
	}
}
