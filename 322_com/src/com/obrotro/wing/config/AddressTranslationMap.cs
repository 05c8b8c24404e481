namespace com.obrotro.wing.config {
	using System.Collections.Generic;
	using com.obrotro.wing.types;

	/// <summary>
	/// A route that swaps server addresses for the addresses clients see, by the first rule whose
	/// "from" address matches.
	/// </summary>
	public class AddressTranslationMap : ConnectionRoute {

		private readonly List<AddressTranslationRule> rules = new List<AddressTranslationRule>();

		public bool UseAlternateAddress {
			get { return false; }
		}

		public IList<AddressTranslationRule> Rules {
			get { return rules.AsReadOnly(); }
		}

		public void AppendRule(AddressTranslationRule rule) {
			rules.Add(rule);
		}

		public void GetAddressTranslators(out ConnectionRouteExtensions.AddressTranslator icaTranslator, out ConnectionRouteExtensions.AddressTranslator cgpTranslator) {
			icaTranslator = Translate;
			cgpTranslator = Translate;
		}

		/// <summary>
		/// The address the map gives for one the farm answered; an address without a port is taken on
		/// the protocol's default port, so rules that name that port apply to it.
		/// </summary>
		public ServiceAddress evaluate(ServiceAddress address, int defaultPort) {
			return address == null ? null : Translate(address.EnsurePortSpecified(defaultPort));
		}

		/// <summary>
		/// A rule's "from" address without a port matches any port of its host; a "to" address
		/// without a port keeps the original port. An address no rule matches stays as it is.
		/// </summary>
		private ServiceAddress Translate(ServiceAddress address) {
			if (address == null) {
				return null;
			}
			foreach (var rule in rules) {
				var from = rule.From;
				bool hostMatches = from.Host == ServiceAddress.HOST_UNSPECIFIED || string.Equals(from.Host, address.Host, System.StringComparison.OrdinalIgnoreCase);
				bool portMatches = from.Port == ServiceAddress.PORT_UNSPECIFIED || from.Port == address.Port;
				if (hostMatches && portMatches) {
					var to = rule.To;
					return new ServiceAddress(
						to.Host == ServiceAddress.HOST_UNSPECIFIED ? address.Host : to.Host,
						to.Port == ServiceAddress.PORT_UNSPECIFIED ? address.Port : to.Port);
				}
			}
			return address;
		}
	}

	/// <summary>
	/// One translation: the server's address and the address clients use for it.
	/// </summary>
	public class AddressTranslationRule {

		public AddressTranslationRule(ServiceAddress from, ServiceAddress to) {
			this.From = from;
			this.To = to;
		}

		public ServiceAddress From { get; private set; }

		public ServiceAddress To { get; private set; }
	}
}
