using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices
{
    /// <summary>
    /// Reads the TokenServicesSettings of the authentication service's section.
    /// </summary>
    public class TokenServicesSettingsParser
    {
        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path falls back to the authentication service's section.
        /// </summary>
        public TokenServicesSettingsParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? AuthenticationServiceSection.DefaultSectionPath : sectionPath;
        }

        public TokenServicesSettingsParser() : this(AuthenticationServiceSection.DefaultSectionPath)
        {
        }

        /// <summary>
        /// Null when there is no authentication service section at the path.
        /// </summary>
        public ITokenServicesSettings CreateTokenServicesSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as AuthenticationServiceSection;
            return section == null ? null : section.TokenServicesSettings;
        }
    }
}
