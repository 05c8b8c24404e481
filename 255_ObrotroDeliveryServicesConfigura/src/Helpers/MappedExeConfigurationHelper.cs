/*
 * Opens mapped executable configurations through an exchangeable IConfigurationManager. When the
 * static ConfigurationManager property is set, every call goes to it. Otherwise a
 * MappedExeConfigurationManagerWrapper, created once by the static constructor, handles the call.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Used when opening MappedExecutableConfigurations.
    /// </summary>
    public static class MappedExeConfigurationHelper
    {
        /// <summary>
        /// This property is static, so a value set here applies to every caller in the process.
        /// Setting it back to null restores the internal manager.
        /// </summary>
        public static IConfigurationManager ConfigurationManager
        {
            get;
            set;
        }
        private static readonly IConfigurationManager internalManager;
        static MappedExeConfigurationHelper()
        {
            internalManager = new MappedExeConfigurationManagerWrapper();
        }
        public static IConfiguration OpenConfiguration(IFeatureInstance instance)
        {
            if (ConfigurationManager != null)
            {
                return ConfigurationManager.Open(instance);
            }
            return internalManager.Open(instance);
        }
    }
}
