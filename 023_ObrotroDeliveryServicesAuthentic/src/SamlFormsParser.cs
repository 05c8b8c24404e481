/*
 * Reads the SAML forms configuration section at SectionPath and builds SamlFormsSettings from it,
 * handing the certificate manager to the section. The section is looked up again on each call, so
 * changing SectionPath affects later calls only.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Configuration
{
    using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Configuration.Properties;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using System.Configuration;

    public class SamlFormsParser
    {
        private string internalSectionPath = "obrotro.deliveryservices/samlForms";

        public string SectionPath
        {
            get { return internalSectionPath; }
            set
            {
                // Null or empty values are ignored, keeping the previous path.
                if (!string.IsNullOrEmpty(value))
                {
                    internalSectionPath = value;
                }
            }
        }

        public SamlFormsSettings CreateSamlFormsSettings(ICertificateManager certificateManager)
        {
            return GetConfigurationSection(SectionPath).BuildSamlFormsSettings(certificateManager);
        }

        private static SamlFormsSection GetConfigurationSection(string sectionName)
        {
            var section = ConfigurationUtil.GetSection(sectionName) as SamlFormsSection;
            // The as-cast gives null both when the section is missing and when it has another
            // type.
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.InvalidSection, sectionName));
            }
            return section;
        }
    }
}
