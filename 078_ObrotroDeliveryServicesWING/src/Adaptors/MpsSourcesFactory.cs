using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Factory for sources.
    /// </summary>
    /// <remarks>
    /// This class is a holder to encapsulate the logic needed to create MPS based sources and make sure only one is ever created for each MPS farm.
    /// </remarks>
    public class MpsSourcesFactory : ISourcesFactory
    {
        /// <summary>
        /// Sources cache for making sure we create sources once per Farm.
        /// </summary>
        /// <remarks>
        /// Although this is static it is shared across WingViewModelServices instances because of the way WING caches can only ever have one instance of a farm name.
        /// </remarks>
        private static readonly ConcurrentDictionary<string, MPSSourceImpl> SourceCache = new ConcurrentDictionary<string, MPSSourceImpl>();
        
        /// <summary>
        /// Builds sources based on the configuration passed in.
        /// </summary>
        /// <param name="env">
        /// The <see cref="StaticEnvironmentAdaptor"/> to build the sources with.
        /// </param>
        /// <param name="configuration">
        /// The <see cref="com.obrotro.wing.config.Configuration"/> to build the sources with.
        /// </param>
        /// <param name="sourceParams"></param>
        /// <returns>
        /// The list of <see cref="ISource"/> built from the configuration.
        /// </returns>
        /// <remarks>
        /// This is the main method of the class and the place very dirty code has been isolated. Because of the way certain WING classes are only handling singletons we need to make sure we stick to that 1:1 mapping.
        /// </remarks>
        public Collection<ISource> BuildSources(StaticEnvironmentAdaptor env, com.obrotro.wing.config.Configuration configuration, Dictionary<string, object> sourceParams)
        {
            // A missing or unrecognised "AppCacheType" falls back to SESSION; with a null
            // parameter dictionary GetParameter yields null, so SESSION is used too.
            CacheType appCacheType = CacheType.fromString(GetParameter<string>(sourceParams, "AppCacheType")) ?? CacheType.SESSION;
            // Store farms are skipped, so only the server farms become sources. The query is lazy
            // and runs once, in ToArray below.
            IEnumerable<ISource> sources = from farmConfig in configuration.MPSFarmConfigs where !farmConfig.FarmType.Equals(FarmType.Store) select CreateMPSSource(env, farmConfig, configuration, appCacheType);
            // ToArray materialises the query, so each farm's cache lookup happens here, once per
            // call.
            return new Collection<ISource>(sources.ToArray());
        }

        /// <summary>
        /// WING has a problem with configuring sources. There is a singleton pattern for the farm. This works fine but the problem is the global Obrotro.net.SSLEnabledFarms variable not being explicitly cleared.
        /// </summary>
        private static void ResetSourcesCache()
        {
            // Clearing only drops the cached sources; the next BuildSources call then creates
            // fresh ones for every farm name.
            SourceCache.Clear();
        }

        /// <summary>
        /// Creates a cached source instance.
        /// </summary>
        /// <param name="env">
        /// The current <see cref="StaticEnvironmentAdaptor"/>.
        /// </param>
        /// <param name="farmConfig">
        /// The farm config for the source to create.
        /// </param>
        /// <param name="configuration">
        /// The root WING <see cref="com.obrotro.wing.config.Configuration"/>.
        /// </param>
        /// <param name="appCacheType">
        /// The type of the application cache.
        /// </param>
        /// <returns>
        /// An MPS <see cref="ISource"/>
        /// </returns>
        private ISource CreateMPSSource(StaticEnvironmentAdaptor env, MPSFarmConfig farmConfig, com.obrotro.wing.config.Configuration configuration, CacheType appCacheType)
        {
            // Keyed on the farm name only: a later call with the same name returns the first
            // source, even if its farm config, environment or cache type differ. GetOrAdd may run
            // the factory twice under a race, but only one result is ever stored and returned.
            return SourceCache.GetOrAdd(farmConfig.Name, _ => new MPSSourceImpl(farmConfig, configuration.GlobalConfig, env, appCacheType));
        }

        /// <summary>
        /// Gets a specific parameter from the passed dictionary of services.
        /// </summary>
        /// <typeparam name="T">The type of parameter to retrieve</typeparam>
        /// <param name="parameters">The dictionary of parameters</param>
        /// <param name="name">The name of the parameter</param>
        /// <returns>The parameter or null if the parameters dictionary is null</returns>
        private T GetParameter<T>(Dictionary<string, object> parameters, string name)
        {
            // The cast is unchecked: a stored value of another type throws InvalidCastException,
            // and for a value type T a null result would throw as well.
            return (T)parameters?.GetOrDefault(name);
        }
    }
}
