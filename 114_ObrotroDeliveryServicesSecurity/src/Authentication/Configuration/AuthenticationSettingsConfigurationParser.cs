namespace Obrotro.DeliveryServices.Security.Authentication.Configuration
{
    using System;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Reads the authentication settings section, falling back to a default section path and,
    /// where the section is missing, to the default settings.
    /// </summary>
    public class AuthenticationSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/authenticationSettings";
        private readonly string sectionPath;

        public AuthenticationSettingsConfigurationParser(string sectionPath)
        {
            this.sectionPath = String.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public AuthenticationSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// A new instance each time: nothing is logged, account errors are shown and no FAS
        /// evidence is collected.
        /// </summary>
        public static AuthenticationSettings DefaultAuthenticationSettings
        {
            get { return new AuthenticationSettings { LoggingLevel = AuthenticationSettings.LogLevel.None }; }
        }

        public AuthenticationSettings CreateAuthenticationSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as AuthenticationSettingsSection;
            if (section == null)
            {
                Diagnostics.Trace.Tracer.WriteWarning("AuthenticationSettingsConfigurationParser: section {0} not found, using the default settings", sectionPath);
                return DefaultAuthenticationSettings;
            }

            return section.AuthenticationSettings;
        }
    }
}
