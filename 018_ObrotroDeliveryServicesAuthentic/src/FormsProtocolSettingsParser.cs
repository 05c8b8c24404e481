/*
 * Looks up the forms protocol configuration section by path and hands back its settings object.
 */
namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    public class FormsProtocolSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/formsProtocol";
        private readonly string sectionPath;

        public FormsProtocolSettingsParser(string sectionPath)
        {
            // A null or empty path falls back to the default section path, so the stored path is
            // never empty.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        public FormsProtocolSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        public FormsProtocolSettings CreateFormsProtocolSettingsSettings()
        {
            // If the lookup gives null or an object of another section type, the as-cast yields
            // null and the method returns null instead of throwing.
            var configObj = ConfigurationUtil.GetSection(this.sectionPath) as FormsProtocolConfigSection;
            if (configObj != null)
            {
                return configObj.FormsProtocolSettings;
            }
            return null;
        }
    }
}
