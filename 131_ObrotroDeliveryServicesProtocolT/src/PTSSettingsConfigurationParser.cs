/*
 * Turns the protocol transition configuration section into a ProtocolTransitionSettings object.
 * The section path is fixed when the parser is built, and a null or empty path falls back to the
 * default path. CreateProtocolTransitionSettings looks that path up and always returns a settings
 * object, never null.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.ProtocolTransition.Configuration
{
    /// <summary>
    /// Parses the configuration section
    /// </summary>
    public class PTSSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/protocolTransitionSettings";

        private readonly string sectionPath;

        public PTSSettingsConfigurationParser(string sectionPath)
        {
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        public PTSSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Parses the Protocol Transition Settings
        /// </summary>
        /// <returns>An instance of the ProtocolTransitionSettings</returns>
        public ProtocolTransitionSettings CreateProtocolTransitionSettings()
        {
            // The as cast gives null both when the section is missing and when it is not a
            // PTSSectionHandler.
            var section = ConfigurationUtil.GetSection(sectionPath) as PTSSectionHandler;

            if (section != null)
            {
                return section.ProtocolTransitionSettingsSettings;
            }

            // Fallback settings with an empty DomainHint, matching the attribute's default value.
            return new ProtocolTransitionSettings() { DomainHint = string.Empty };
        }
    }
}
