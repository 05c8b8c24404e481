using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    /// <summary>
    /// Opens the configuration of a feature instance.
    /// </summary>
    public interface IConfigurationManager
    {
        IConfiguration Open(IFeatureInstance instance);
    }
}
