using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration
{
    public class CloudAuthenticationSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/cloudForms";
        private readonly string sectionPath;

        /// <summary>
        /// Create an instance given a path to a section
        /// </summary>
        /// <param name="sectionPath">The section's path, which has the default value <see cref="DefaultSectionPath"/>.  Null is accepted, and will default the path.</param>
        public CloudAuthenticationSettingsParser(string sectionPath)
        {
            // Null or empty falls back to the default path, so passing null behaves like the
            // parameterless constructor.
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        /// <summary>
        /// Creates an instance using the default section path.
        /// </summary>
        public CloudAuthenticationSettingsParser() : this(DefaultSectionPath) { }

        /// <summary>
        /// Creates the cloud authentication settings from config file
        /// </summary>
        /// <returns>A basic UserNamePassword settings object. <see cref="CloudAuthenticationSettings"/></returns>
        public CloudAuthenticationSettings CreateCloudAuthenticationSettings(ICertificateManager certificateManager)
        {
            // The as cast also gives null when the path names a section of another type, which
            // then takes the same exception path as a missing section.
            var section = ConfigurationUtil.GetSection(sectionPath) as CloudAuthenticationSection;

            if (section == null)
            {
                throw new ConfigurationErrorsException(); // This exception is required as it distinguishes from the old config or missing config
            }

            return section.BuildCloudAuthenticationSettings(certificateManager);
        }
    }
}
