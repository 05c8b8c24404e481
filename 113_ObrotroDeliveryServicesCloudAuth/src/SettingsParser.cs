/*
 * Loads the cloud authorization section from configuration and returns its checked settings. The
 * section path is fixed when the parser is built. CreateSettings looks up the section on each call
 * and leaves the checks to the section's Get, so its ConfigurationErrorsException reaches the
 * caller.
 */
using System.ComponentModel;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.Properties;
using Obrotro.StoreFront.Cloud.Authorization.Model;

namespace Obrotro.DeliveryServices.Cloud.Authorization.Configuration
{
    /// <summary>
    /// Cloud service authorization settings parser.
    /// </summary>
    [Localizable(false)]
    public class SettingsParser
    {
        private readonly string sectionPath;

        /// <summary>
        /// Constructor of SettingsParser.
        /// </summary>
        public SettingsParser(string sectionPath = null)
        {
            // An empty string falls back to the default path just as null does.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = CloudServiceAuthorizationSection.DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Create the service settings instance.
        /// </summary>
        public ServiceSettings CreateSettings()
        {
            return (ServiceSettings) GetConfigurationSection(sectionPath).Get();
        }

        private static CloudServiceAuthorizationSection GetConfigurationSection(string sectionName)
        {
            var section = ConfigurationUtil.GetSection(sectionName) as CloudServiceAuthorizationSection;
            // A missing section and a section of another type both end up here, because `as`
            // yields null in either case.
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.InvalidSection, sectionName));
            }

            return section;
        }
    }
}
