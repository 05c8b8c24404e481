/*
 * Creates one StoreServicesSource for each configured farm whose type is Store, all sharing the
 * global configuration and the environment adaptor; when the web and SaaS apps feature toggle is
 * off, it returns an empty collection and builds no source.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource
{
    public class StoreServicesSourcesFactory : ISourcesFactory
    {
        public Collection<ISource> BuildSources(StaticEnvironmentAdaptor env, com.obrotro.wing.config.Configuration configuration, System.Collections.Generic.Dictionary<string, object> sourceParams)
        {
            // The toggle is read on each call and sourceParams is not read; with the toggle on but
            // no Store farms, the collection is empty.
            return FeatureToggleState.IsFeatureToggleEnabled("Obrotro.StoreFront.WebAndSaaSApps") ?
                new Collection<ISource>(configuration.MPSFarmConfigs.Where(farmConfig => farmConfig.FarmType.Equals(FarmType.Store))
                    .Select(farmConfig => StoreServicesSource.CreateDefaultInstance(farmConfig, configuration.GlobalConfig, env))
                    .ToArray<ISource>()) : new Collection<ISource>();
        }
    }
}
