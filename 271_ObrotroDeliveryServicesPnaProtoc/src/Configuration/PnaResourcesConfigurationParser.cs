using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Configuration.Helpers;
using System.Configuration;
using Obrotro.DeliveryServices.PnaProtocol.Resources;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration
{
    /// <summary>
    /// Creates and validates instances of <see cref="PnaResourcesSection" />.
    /// </summary>
    public class PnaResourcesConfigurationParser
    {
        /// <summary>
        ///     An optional parameter allowing you to override the name of the configuration 
        ///     section that this class will parse.
        /// </summary>
        /// <value>Set this to a value that will be passed to
        ///  <see cref="ConfigurationUtil.GetSection(string)"/>.  Defaults
        /// to the value of <see cref="DefaultSectionName"/> if not set.</value>
        public string SectionName { get; set; }

        private const string DefaultSectionName = "obrotro.deliveryservices/pnaProtocolResources";

        /// <summary>
        ///     Creates a <see cref="PnaResourcesSection" />.
        /// </summary>
        /// <exception cref="ConfigurationErrorsException">Configuration validation error occurred.</exception>
        public PnaResourcesSection CreateConfiguration()
        {
            // A null or empty SectionName both select the default section.
            string sectionToParse = string.IsNullOrEmpty(SectionName) ? DefaultSectionName : SectionName;

            return GetConfigurationSection(sectionToParse);
        }

        /// <exception cref="ConfigurationErrorsException">Configuration validation error occurred.</exception>
        private static PnaResourcesSection GetConfigurationSection(string sectionName)
        {
            var configSection = ConfigurationUtil.GetSection(sectionName);
            // A missing section and a section of the wrong type both come back as null, and both
            // are reported with the same invalid-section error.
            PnaResourcesSection explicitAuthSection = configSection as PnaResourcesSection;
            if (explicitAuthSection == null)
            {
                throw new ConfigurationErrorsException(PnaResourcesLocaliser.GetInvalidSectionMessage(sectionName));
            }

            // These reads force the lazily validated properties to be evaluated now. Bad values
            // then raise ConfigurationErrorsException at startup rather than on first request. The
            // results are discarded on purpose.
            var junkRead = explicitAuthSection.ChangePasswordAllowed;
            junkRead = explicitAuthSection.ChangePasswordMethod;
            junkRead = explicitAuthSection.ChangePasswordUrl;
            
            return explicitAuthSection;
        }
    }
}
