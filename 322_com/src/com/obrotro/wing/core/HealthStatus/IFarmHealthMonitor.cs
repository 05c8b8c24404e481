using System.Threading.Tasks;

namespace com.obrotro.wing.core.HealthStatus
{
	/**
	 * Abstraction of the ability to monitor the health status of a farm.
	 * @since 3.14.0
	 */
	public interface IFarmHealthMonitor
	{
		/**
		 * @return whether the monitor is enabled.
		 */
		bool Enabled {get;}

		/**
		 * @return the interval in seconds between health check polls.
		 */
		System.TimeSpan PollingPeriod {get;}

		/**
		 * Completes XMLGetFarmHealthStatus request to XmlBroker 
		 * checks SSL if needed
		 * creates XMLGetFarmHealthStatus with desktop
		 * types to request, opens and closes the socket and
		 * returns the result from XmlBroker.
		 * @return the result from XmlBroker
		 */
		Task<FarmHealthStatus> FindCurrentHealthStatusAsync();

        /**
         * Returns the cached health status that is updated every PollingPeriod
         * @return the result from XmlBroker from the cache
        */
        FarmHealthStatus GetCachedHealthStatus();
    }
}
