/*
 * Finds the directory claim factory configuration section at a path and turns it into settings. A
 * null or empty path falls back to the default path.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration
{
    public class DirectoryClaimFactorySettingsParser
    {
        const string DefaultSectionPath = "obrotro.deliveryservices/directoryClaimFactory";

        readonly string sectionPath;

        public DirectoryClaimFactorySettingsParser(string sectionPath)
        {
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        public DirectoryClaimFactorySettingsParser() : this(DefaultSectionPath) { }

        /// <summary>
        /// Creates the directory claim factory settings.
        /// </summary>
        /// <returns></returns>
        public DirectoryClaimFactorySettings CreateDirectoryClaimFactorySettings()
        {
            var configSection = ConfigurationUtil.GetSection(sectionPath) as Section;
            // If no section exists there, or it is of another type, the method returns null
            // instead of throwing. Validation errors raised by the section itself still reach the
            // caller.
            if (configSection != null)
                return configSection.GetDirectoryClaimFactorySettings();
            return null;
        }
    }
}
