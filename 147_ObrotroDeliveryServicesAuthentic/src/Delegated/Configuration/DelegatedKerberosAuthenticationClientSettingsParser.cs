using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration
{
    /// <summary>
    /// Reads the delegated sign-on section from configuration.
    /// </summary>
    public class DelegatedKerberosAuthenticationClientSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/delegatedKerberosAuthentication";

        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path falls back to the default section path.
        /// </summary>
        public DelegatedKerberosAuthenticationClientSettingsParser(string sectionPath)
        {
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        public DelegatedKerberosAuthenticationClientSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Returns null when the section is missing or has a different type, so callers must check
        /// for null before use.
        /// </summary>
        public DelegatedKerberosAuthenticationClientSettings CreateDelegatedAuthenticationClientSettings()
        {
            var section = ConfigurationUtil.GetSection(this.sectionPath) as DelegatedKerberosAuthenticationClientConfigSection;

            if (section != null)
            {
                return section.DelegatedKerberosAuthenticationClientSettings;
            }
            else
            {
                return null;
            }
        }
    }
}
