/*
 * Declares a factory tied to a feature type Guid: ShouldProcess decides whether it handles a
 * feature instance, and Get builds that instance's ConfigBasedFeature from a configuration.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFrontConfiguration.Interfaces
{
    /// <summary>
    ///     Creates config-based features for feature instances
    /// </summary>
    public interface IConfigBasedFeatureFactory
    {
        Guid FeatureType { get; }

        bool ShouldProcess(IFeatureInstance featureInstance);

        ConfigBasedFeature Get(IFeatureInstance featureInstance, Configuration configuration);
    }
}
