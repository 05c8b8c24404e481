namespace PublicAPI.coreapi
{
	/**
  * Specifies where Load Balancing takes place or if it should be done at all.
  */
	public enum LoadBalanceMode {

		/**
			* Load balancing is done by the client
			*/
		Failover,

		/**
			* Load balancing is done by the server
			*/
		LoadBalanced
	}
}
