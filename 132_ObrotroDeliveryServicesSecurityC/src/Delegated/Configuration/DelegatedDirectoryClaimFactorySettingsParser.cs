/*
 * Finds the delegated directory claim factory client section at a path, using a fixed default when
 * the path is null or empty. It returns the section's cached DelegatedClientSettings, or null when
 * no section of that type exists there.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    public class DelegatedDirectoryClaimFactorySettingsParser
    {
        const string DefaultSectionPath = "obrotro.deliveryservices/delegatedDirectoryClaimFactory";

        readonly string sectionPath;
        
        public DelegatedDirectoryClaimFactorySettingsParser(string sectionPath)
        {
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        public DelegatedDirectoryClaimFactorySettingsParser() : this(DefaultSectionPath) { }

        public DelegatedDirectoryClaimFactorySettings CreateClientSettings()
        {
            var configSection = ConfigurationUtil.GetSection(sectionPath) as DelegatedDirectoryClaimFactoryClientSection;
            if (configSection != null)
                return configSection.DelegatedClientSettings;
            return null;
        }
    }
}
