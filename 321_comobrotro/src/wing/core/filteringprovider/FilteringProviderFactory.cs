/*
 * Creates a FilteringProvider over the source, using the ResourceFiltering from the global
 * configuration; staticEnv and parameters are ignored.
 */
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;

namespace com.obrotro.wing.core.filteringprovider
{
    public class FilteringProviderFactory : ITransformerFactory
    {
        public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, Configuration configuration, 
            Dictionary<string, object> parameters)
        {
            return new FilteringProvider(source, configuration.GlobalConfig.ResourceFiltering);
        }
    }
}
