using System.Collections.Concurrent;
using System.Collections.Generic;
using com.obrotro.wing.config;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core {

	/*
	 * A standardisation of aggregator creation.
	 * 
	 * A factory that is specified to create an aggregaor does so by recieving a UserEnvironmentAdapator,
	 * a list of Provider objects one for each directly contained source provider, and the system Configuration and 
	 * optionally a list of parameters.
	 * 
	 * Optional aggregators can be long lived objects used across users (unlike UserEnvirounemtns and the Context) and may
	 * impose their own caching.
	 * 
	 * @since 1.0.0
	 */
	public interface IAggregatorFactory {

		/// <summary>
		/// Aggregators made here may live across users and keep their own caches, unlike contexts.
		/// </summary>
		IAggregator CreateAggregator(
								StaticEnvironmentAdaptor staticEnv,
								IEnumerable<IProvider> sources,  
								Configuration configuration, 
								Dictionary<string, object> aggregatorParams);
    }
}
