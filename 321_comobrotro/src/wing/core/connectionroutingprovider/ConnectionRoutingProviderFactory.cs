/*
 * Builds a ConnectionRoutingLaunchProvider over the source provider, taking GlobalConfig and
 * DMZRoutingPolicy from the configuration; the staticEnv and parameters arguments are not used.
 */
using System.Collections.Generic;
using com.obrotro.wing.config;

namespace com.obrotro.wing.core.connectionroutingprovider
{
    public class ConnectionRoutingProviderFactory : ITransformerFactory
    {
        public virtual ITransformer CreateTransformer(
            StaticEnvironmentAdaptor staticEnv,
            IProvider source,
            Configuration configuration, 
            Dictionary<string, object> parameters)
        {
            return new ConnectionRoutingLaunchProvider(source, configuration.GlobalConfig, configuration.DMZRoutingPolicy);
        }
    }
}
