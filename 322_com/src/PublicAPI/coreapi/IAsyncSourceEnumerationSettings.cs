namespace PublicAPI.coreapi
{

	/*
	 * Extension that enables to configure a particular Aggregator with Async Source Enuemration settings, this
	 * can be used by users to individually enable/disable this feature for specfic customer usecases.
	 *
	 * @since 3.10.0
	 **/
	public interface IAsyncSourceEnumerationSettings {

		/**
		 * Whether the Async Source Enumeration is supported or not.
		 * Having this setting to false will disable Async enumeration feature.
		 *
		 * @return true if the Async Source Enumeration feature can be used with this particular aggregator, false otherwise.
		 */
		bool IsSupported {
			// When false, the aggregator does not use async source enumeration.
			get;
		}

		/**
		 * The maximum number of parallel Async source enumerations supported for this particular
		 * aggregator, recommended value is -1 which means atleast one thread per source or
		 * to get the number of parallel enumerations specified by CENTRAL_POOL_WORKER_THREADS_MAX // Constants.cs
		 *
		 * @return the desired value for this setting.
		 */
		int MaximumConcurrentEnumerations {
			// -1 asks for at least one thread per source, or for the worker count set in the
			// central pool limit.
			get;
		}

		/**
		 * This is the feature implementation for Async Source Verification, this is independent of the
		 * rest of the aggregrators and is based on iteration 2 non-nesting architecture for Async
		 * Source verification introduced in 3.10
		 * 
		 * @return the implementation for Async source verification for this aggregator.
		 */
		IAsyncSourceTokenVerification AsyncSourcesTokenVerification {
			// Token checking for async sources goes through this object, apart from the other
			// aggregators.
			get;
		}

	}
}
