/*
 * Fetches a named configuration section and returns it as the requested type.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    public static class SectionLoaderUtilities
    {
        public static T GetConfigurationSection<T>(string sectionName) where T : class
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            // The as cast gives null both when GetSection returns null and when the section has
            // another type, so both cases are logged and thrown as ConfigurationErrorsException.
            var configurationSection = section as T;
            if (configurationSection == null)
            {
                ResourcesLogger.LogInvalidOrMissingConfigurationSectionError(sectionName);
                throw new ConfigurationErrorsException(ResourcesLocaliser.InvalidOrMissingConfigurationSection(sectionName));
            }
            return configurationSection;
        }
    }
}
