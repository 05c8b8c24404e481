namespace com.obrotro.wing.config {
	using System.Collections.Generic;
	using com.obrotro.wing.types;

	/// <summary>
	/// Which proxy clients are told to use: rules tried in order on the client's address, and a
	/// default for clients no rule matches.
	/// </summary>
	public class ClientProxyPolicy {

		public ClientProxyPolicy() {
			this.Rules = new List<ClientProxyRule>();
		}

		public ProxySpecification Default { get; set; }

		public List<ClientProxyRule> Rules { get; private set; }

		/// <summary>
		/// The proxy of the first rule whose condition accepts the client address, else the default.
		/// </summary>
		public ProxySpecification Evaluate(string clientAddress) {
			foreach (var rule in Rules) {
				if (rule.Condition.test(clientAddress)) {
					return rule.Proxy;
				}
			}
			return Default;
		}
	}

	/// <summary>
	/// A client address condition and the proxy clients it accepts use.
	/// </summary>
	public class ClientProxyRule {

		public ClientProxyRule(AddressCondition condition, ProxySpecification proxy) {
			this.Condition = condition;
			this.Proxy = proxy;
		}

		public AddressCondition Condition { get; private set; }

		public ProxySpecification Proxy { get; private set; }
	}
}
