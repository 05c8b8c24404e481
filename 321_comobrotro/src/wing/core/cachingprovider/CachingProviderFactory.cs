/*
 * Creates a CachingProvider over the source, choosing the cache type from the parameters.
 */
using com.obrotro.wing;
using System.Collections.Generic;

namespace com.obrotro.wing.core.cachingprovider
{
	public class CachingProviderFactory :
	ITransformerFactory
	{
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, config.Configuration configuration, Dictionary<string, object> parameters)
		{
			// The CacheType key must be present, or the Dictionary indexer throws
			// KeyNotFoundException.
			return new CachingProvider(source, CacheType.fromString((string)parameters["CacheType"]));
		}
	}
}
