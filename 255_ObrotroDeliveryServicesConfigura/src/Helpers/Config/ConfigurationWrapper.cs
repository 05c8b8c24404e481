using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    /// <summary>
    /// IConfiguration over a System.Configuration.Configuration.
    /// </summary>
    public class ConfigurationWrapper : IConfiguration
    {
        private readonly System.Configuration.Configuration configuration;

        public ConfigurationWrapper(System.Configuration.Configuration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            this.configuration = configuration;
        }

        public ConfigurationSectionGroup GetSectionGroup(string sectionGroupName)
        {
            return configuration.GetSectionGroup(sectionGroupName);
        }

        public ConfigurationSection GetSection(string sectionName)
        {
            return configuration.GetSection(sectionName);
        }

        public void Save()
        {
            configuration.Save();
        }
    }
}
