/*
 * Opens a configuration for a feature instance. It parses the instance's ConfigTypeName into
 * FeatureConfigurationType and hands the instance to the web or mapped-executable helper. Every
 * other outcome returns null instead of throwing.
 */
using System;
using System.Web.Configuration;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;


namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    public static class ConfigurationFactory
    {

        public static IConfiguration OpenConfiguration(IFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            // The direct cast throws InvalidCastException when the instance does not also
            // implement IConfigurableFeatureInstance.
            IConfigurableFeatureInstance featInstance = (IConfigurableFeatureInstance)instance;
            FeatureConfigurationType type;
            try
            {
                // This Enum.Parse overload is case-sensitive. A null name raises
                // ArgumentNullException, which derives from ArgumentException, so it is caught
                // too. A numeric string parses even if it matches no defined member, and then
                // falls through the switch to the final return null.
                type = (FeatureConfigurationType)Enum.Parse(typeof(FeatureConfigurationType), featInstance.ConfigTypeName);
            }
            catch (ArgumentException)
            {
                // An unrecognised or empty ConfigTypeName gives null rather than an exception, as
                // does any type other than WebApplication and Executable.
                return null;
            }
            switch (type)
            {
                case FeatureConfigurationType.WebApplication:
                    return OpenWebConfiguration(instance);

                case FeatureConfigurationType.Executable:
                    return OpenExecutableConfiguration(instance);
            }
            return null;

        }
        private static IConfiguration OpenWebConfiguration(IFeatureInstance instance)
        {

            IConfiguration webConfig = WebConfigurationHelper.OpenConfiguration(instance);
            return webConfig;
        }

        private static IConfiguration OpenExecutableConfiguration(IFeatureInstance instance)
        {
            IConfiguration executableConfig = MappedExeConfigurationHelper.OpenConfiguration(instance);
            return executableConfig;
        }
    }
}
