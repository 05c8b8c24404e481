using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// The interface defensing a sources factory.
    /// </summary>
    public interface ISourcesFactory
    {
        /// <summary>
        /// Builds sources from the configuration.
        /// </summary>
        /// <param name="env">
        /// The WING static environment.
        /// </param>
        /// <param name="config">
        /// The configuration of WING.
        /// </param>
        /// <param name="sourceParams"></param>
        /// <returns>
        /// The collection of sources built.
        /// </returns>
        Collection<ISource> BuildSources(StaticEnvironmentAdaptor env, com.obrotro.wing.config.Configuration config, Dictionary<string, object> sourceParams);
    }
}
