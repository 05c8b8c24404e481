namespace com.obrotro.wing.config {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The parts of a site's configuration that sources, aggregators and transformers are built
	/// from: the global settings, the farms and the routing and proxy policies.
	/// </summary>
	public class Configuration {

		private List<MPSFarmConfig> mpsFarms = new List<MPSFarmConfig>();

		public GlobalConfiguration GlobalConfig { get; set; }

		public List<MPSFarmConfig> MPSFarmConfigs {
			get { return mpsFarms; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				mpsFarms = value;
			}
		}

		public ConnectionRoutingPolicy DMZRoutingPolicy { get; set; }

		public ClientProxyPolicy ClientProxyPolicy { get; set; }
	}
}
