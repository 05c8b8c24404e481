using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.WindowsServices.Domain;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Configuration
{
    /// <summary>
    /// Reads the Kerberos section holding the domain hint.
    /// </summary>
    public class KerberosSettingsParser
    {
        public const string DefaultSectionPath = @"obrotro.deliveryservices/kerberosAuthentication";

        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path falls back to the default section path.
        /// </summary>
        public KerberosSettingsParser(string sectionPath)
        {
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        public KerberosSettingsParser() : this(DefaultSectionPath)
        {   
        }

        /// <summary>
        /// Never returns null. A missing section gives settings with no domain hint.
        /// </summary>
        public KerberosSettings CreateKerberosSettings()
        {
            var section = ConfigurationUtil.GetSection(this.sectionPath) as KerberosSectionHandler;

            if (section != null)
            {
                return section.KerberosSettings;
            }
            return new KerberosSettings
            {
                DomainHint = null,
            };
        }
    }
}
