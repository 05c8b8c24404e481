namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using com.obrotro.wing.types;

    /// <summary>
    /// Configuration section parser for IcaLaunchDefaults section
    /// </summary>
    public class IcaLaunchDefaultsConfigurationParser : AbstractBaseConfigurationParser<IcaLaunchDefaultsConfigurationSection>
    {
        /// <summary>
        /// Name of default configuration section.
        /// </summary>
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/icaLaunchDefaults";

        /// <summary>
        /// Initializes a new instance of the IcaLaunchDefaultsConfigurationParser class.
        /// </summary>
        public IcaLaunchDefaultsConfigurationParser()
            : base(DefaultSectionName)
        {
        }

        /// <summary>
        /// Creates the configuration
        /// </summary>
        /// <returns>An instance of IcaLaunchDefaultsConfiguration</returns>
        public IcaLaunchDefaultsConfiguration Create()
        {
            // Create builds a new configuration on each call. With no section, the defaults of
            // IcaLaunchDefaultsConfiguration are left untouched.
            IcaLaunchDefaultsConfigurationSection section = this.GetConfigurationSection();

            IcaLaunchDefaultsConfiguration configuration = new IcaLaunchDefaultsConfiguration();
            if (section != null)
            {
                // Empty strings count as unset and become null, so ClientType.fromString is only
                // called with text. Whatever it does with unknown text passes straight through.
                configuration.ClientType = !string.IsNullOrEmpty(section.ClientType) ? ClientType.fromString(section.ClientType) : null;
                configuration.TemplateName = !string.IsNullOrEmpty(section.TemplateName) ? section.TemplateName : null;
            }

            return configuration;
        }
    }
}
