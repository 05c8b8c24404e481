using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration
{
    /// <summary>
    /// Parses an xml configuration file pnaRedirect section
    /// </summary>
    public class PnaConfigurationParser
    {
        /// <summary>
        /// Default section name
        /// </summary>
        private const string DefaultSectionName = "obrotro.deliveryservices/pnaRedirect";

        /// <summary>
        /// SectionName property
        /// </summary>
        public string SectionName { get; set; }

        /// <summary>
        /// Creates instance of pnaRedirect configuration from corresponding section.
        /// </summary>
        /// <returns>Instance of pnaRedirect configuration</returns>
        public PnaRedirectSection Create()
        {
            // A null or empty SectionName falls back to the default path, so callers need not set
            // it.
            var namespaceSectionName = string.IsNullOrEmpty(SectionName) ? DefaultSectionName : SectionName;
            return GetConfigurationSection(namespaceSectionName);
        }

        /// <summary>
        /// Gets part of configuration defined by section name.
        /// </summary>
        /// <param name="sectionName">Section name</param>
        /// <returns>Section defined by name</returns>
        private static PnaRedirectSection GetConfigurationSection(string sectionName)
        {
            // The section name is a slash-separated path, group then section.
            ConfigurationSection section = ConfigurationUtil.GetSection(sectionName);

            var pnaSection = section as PnaRedirectSection;
            // Fails both when the section is absent and when it has another type, so a
            // misconfigured site fails at first resolve instead of on a later request.
            if (pnaSection == null)
            {
                throw new ConfigurationErrorsException(
                    PnaRedirectLocaliser.GetInvalidSectionMessage(sectionName));
            }

            return pnaSection;
        }
    }
}
