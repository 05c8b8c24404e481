/*
 * Builds one generic-applications source from the configuration section named in the source
 * parameters, or from the default section. Configuration errors raised while loading reach the
 * caller, so no source is built then.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    public class GenericApplicationsSourcesFactory : GenericApplicationsFactoryBase, ISourcesFactory
    {
        public Collection<ISource> BuildSources(
            StaticEnvironmentAdaptor env,
            com.obrotro.wing.config.Configuration config,
            Dictionary<string, object> sourceParams)
        {
            var toBuild = GetGenericApplicationsConfiguration(sourceParams);

            // The collection always holds exactly one source.
            return new Collection<ISource>(new []{ new GenericApplicationsSource(toBuild)});
        }
    }
}
