using System.Configuration;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Used when opening web application configurations: the web.config at the instance's
    /// ConfigLocation, opened as a mapped file, so no IIS site is needed and no parent web.config
    /// is merged in.
    /// </summary>
    public static class WebConfigurationHelper
    {
        public static IConfiguration OpenConfiguration(IFeatureInstance instance)
        {
            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = ((IConfigurableFeatureInstance)instance).ConfigLocation };
            return new ConfigurationWrapper(ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None));
        }
    }
}
