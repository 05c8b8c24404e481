using System.Configuration;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    /// <summary>
    /// Opens an executable feature's configuration file, at its ConfigLocation, as a mapped exe
    /// configuration.
    /// </summary>
    public class MappedExeConfigurationManagerWrapper : IConfigurationManager
    {
        public IConfiguration Open(IFeatureInstance instance)
        {
            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = ((IConfigurableFeatureInstance)instance).ConfigLocation };
            return new ConfigurationWrapper(ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None));
        }
    }
}
