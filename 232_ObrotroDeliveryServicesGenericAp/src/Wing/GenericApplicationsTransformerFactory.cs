/*
 * Creates a transformer over the given source provider from the configuration section named in the
 * transformer parameters, or the default section. Errors while loading configuration reach the
 * caller, and no transformer is created then.
 */
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    public class GenericApplicationsTransformerFactory : GenericApplicationsFactoryBase, ITransformerFactory
    {
        public ITransformer CreateTransformer(
            StaticEnvironmentAdaptor staticEnv,
            IProvider source,
            com.obrotro.wing.config.Configuration wingConfiguration,
            Dictionary<string, object> transformerParameters)
        {
            var configuration = GetGenericApplicationsConfiguration(transformerParameters);

            return new GenericApplicationsTransformer(source, configuration);
        }
    }
}
