namespace com.obrotro.wing.util.serviceselector {

	/// Represents the types of behaviour implemented in ServiceSelector.
	/// Use FAILOVER for single point selection when all requests should be
	/// routed to a single destination.  Use LOAD_BALANCER for workloads.
	///
	/// @since 1.5.0

	public enum ServiceSelectorType {
		/// <summary>
		/// Failover sends everything to one place; LoadBalancer spreads the work.
		/// </summary>
		Failover,
		LoadBalancer
	}
}
