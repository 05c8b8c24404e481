/*
 * Builds MPS source objects for a farm configuration and keeps one per configuration in a
 * process-wide concurrent cache, so later requests with an equal farm configuration get the stored
 * instance. CreateSource takes the farm configuration out of the parameter dictionary and hands
 * off to createMPSSource, which reads the application cache type and creates or fetches the cached
 * source.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.config;

namespace com.obrotro.wing.core.mpssourceimpl
{
    public sealed class MPSSourceImplFactory
    {
        private const string ParamMpsFarmConfig = "MPSFarmConfig";

        private static readonly ConcurrentDictionary<MPSFarmConfig, MPSSourceImpl> sourceCache =
            new ConcurrentDictionary<MPSFarmConfig, MPSSourceImpl>();

        public ISource createMPSSource(StaticEnvironmentAdaptor staticEnv,
                                       MPSFarmConfig farmConfig,
                                       Configuration configuration,
                                       Dictionary<string, object> parameters)
        {
            // When fromString yields null, the session cache type is used; a parameter value that
            // is not a string makes the cast throw.
            var appCacheType = CacheType.fromString((string)parameters.GetOrDefault("AppCacheType")) ?? CacheType.SESSION;
            // Once a source is stored for this farm configuration, the configuration, environment
            // and cache type of later calls are not used.
            return sourceCache.GetOrAdd(farmConfig,
                                        fc => new MPSSourceImpl(fc, configuration.GlobalConfig, staticEnv, appCacheType));
        }

        public ISource CreateSource(StaticEnvironmentAdaptor staticEnv,
                                    Configuration configuration,
                                    Dictionary<string, object> parameters)
        {
            // A non-MPSFarmConfig value makes the cast throw, and a null key makes GetOrAdd throw
            // ArgumentNullException.
            var farmConfig = (MPSFarmConfig)parameters.GetOrDefault(ParamMpsFarmConfig);
            return createMPSSource(staticEnv, farmConfig, configuration, parameters);
        }
    }
}
