using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices
{
    /// <summary>
    /// Reads the ProtocolChoicesSettings of the authentication service's section.
    /// </summary>
    public class ProtocolChoicesSettingsParser
    {
        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path falls back to the authentication service's section.
        /// </summary>
        public ProtocolChoicesSettingsParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? AuthenticationServiceSection.DefaultSectionPath : sectionPath;
        }

        public ProtocolChoicesSettingsParser() : this(AuthenticationServiceSection.DefaultSectionPath)
        {
        }

        /// <summary>
        /// Null when there is no authentication service section at the path.
        /// </summary>
        public IProtocolChoicesSettings CreateProtocolChoicesSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as AuthenticationServiceSection;
            return section == null ? null : section.ProtocolChoicesSettings;
        }
    }
}
