/*
 * Builds the transformer that wraps each resource's launcher so access preferences are applied;
 * environment, configuration and parameters are ignored.
 */
using com.obrotro.wing;
using System.Collections.Generic;

namespace com.obrotro.wing.core.applyaccessprefs
{
	public class ApplyAccessPrefsFactory :
	ITransformerFactory
	{
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, config.Configuration configuration, Dictionary<string, object> parameters)
		{
			return new ApplyAccessPrefs(source);
		}
	}
}
