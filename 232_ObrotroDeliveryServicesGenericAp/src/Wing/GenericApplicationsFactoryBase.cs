/*
 * Lets the source and transformer factories choose which configuration section to load. The
 * "ConfigurationSection" parameter names it. The default section is used when the parameters are
 * null, lack that key, or hold an empty or non-string value. Load failures thrown by the manager
 * reach the caller unchanged.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.GenericApplications.Configuration;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    public abstract class GenericApplicationsFactoryBase
    {
        public static readonly string ConfigurationSectionKey = "ConfigurationSection";

        protected static GenericApplicationsSection GetGenericApplicationsConfiguration(
            Dictionary<string, object> parameters)
        {
            var configurationSection = parameters != null
                                           ? parameters.GetOrDefault(ConfigurationSectionKey) as string
                                           : null;
            if (string.IsNullOrEmpty(configurationSection))
            {
                return GenericApplicationsManager.GetConfiguration();
            }

            return GenericApplicationsManager.GetConfiguration(configurationSection);
        }
    }
}
