// Loads the password manager section and returns its settings.
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.PasswordManager.Configuration.Model
{
    public class PasswordManagerSettingsParser
    {
        public const string DefaultSectionPath = "obrotro.deliveryservices/passwordManager";

        private readonly string sectionPath;

        public PasswordManagerSettingsParser(string sectionPath = DefaultSectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public PasswordManagerSettings CreatePasswordManagerSettings()
        {
            var section = ConfigurationUtil.GetSection(this.sectionPath) as PasswordManagerSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format("The section {0} is missing or is not a password manager section.", this.sectionPath));
            }

            return new PasswordManagerSettings { PasswordManagerEndpoint = section.Endpoint, PasswordManagerCapability = section.Capability };
        }
    }
}
