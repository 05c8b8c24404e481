using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// Reads the TokenValidationManagerSettings of the authentication service's section.
    /// </summary>
    public class TokenValidationManagerSettingsParser
    {
        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path falls back to the authentication service's section.
        /// </summary>
        public TokenValidationManagerSettingsParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? AuthenticationServiceSection.DefaultSectionPath : sectionPath;
        }

        public TokenValidationManagerSettingsParser() : this(AuthenticationServiceSection.DefaultSectionPath)
        {
        }

        /// <summary>
        /// Null when there is no authentication service section at the path.
        /// </summary>
        public ITokenValidationManagerSettings CreateTokenValidationManagerSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as AuthenticationServiceSection;
            return section == null ? null : section.TokenValidationManagerSettings;
        }
    }
}
