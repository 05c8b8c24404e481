/*
 * Creates a ClientProxyProvider using the proxy policy and global settings from the configuration;
 * staticEnv and parameters are unused.
 */
using com.obrotro.wing;
using System.Collections.Generic;
using com.obrotro.wing.config;

namespace com.obrotro.wing.core.clientproxyprovider
{
	public class ClientProxyProviderFactory :
	ITransformerFactory
	{
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, Configuration configuration, Dictionary<string, object> parameters)
		{
			return new ClientProxyProvider(source, configuration.ClientProxyPolicy, configuration.GlobalConfig);
		}
	}
}
