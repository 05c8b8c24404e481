/*
 * Creates a BandwidthControlProvider over the given source; the static environment, configuration
 * and parameters are not used.
 */
using System.Collections.Generic;

namespace com.obrotro.wing.core.bandwidthcontrolprovider
{
	/// <summary>
	/// The factory class for BandwidthControlProvider
	/// </summary>
	public class BandwidthControlProviderFactory :
	  ITransformerFactory
	{
		/// <summary>
		/// Each call returns a new transformer instance wrapping source.
		/// </summary>
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, config.Configuration configuration, Dictionary<string, object> parameters)
		{
			return new BandwidthControlProvider(source);
		}
	}
}
