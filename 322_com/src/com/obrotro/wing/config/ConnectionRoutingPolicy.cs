namespace com.obrotro.wing.config {
	using System.Collections.Generic;

	/// <summary>
	/// The DMZ routing policy: rules tried in order on the client's address, and a default route
	/// for clients no rule matches.
	/// </summary>
	public class ConnectionRoutingPolicy {

		private readonly List<ConnectionRoutingRule> rules = new List<ConnectionRoutingRule>();

		public bool AllowDynamicGateways { get; set; }

		public ConnectionRoute Default { get; set; }

		public IList<ConnectionRoutingRule> Rules {
			get { return rules.AsReadOnly(); }
		}

		public void AppendRule(ConnectionRoutingRule rule) {
			rules.Add(rule);
		}

		/// <summary>
		/// The route of the first rule whose condition accepts the client address, else the default.
		/// </summary>
		public ConnectionRoute Evaluate(string clientAddress) {
			foreach (var rule in rules) {
				if (rule.Condition.test(clientAddress)) {
					return rule.Result;
				}
			}
			return Default;
		}
	}

	/// <summary>
	/// A client address condition and the route clients it accepts take.
	/// </summary>
	public class ConnectionRoutingRule {

		public AddressCondition Condition { get; set; }

		public ConnectionRoute Result { get; set; }
	}
}
