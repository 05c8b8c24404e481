/*
 * Loads the PNA authentication configuration section, using a fixed default section path unless
 * SectionName is changed. The first section it loads is cached on the instance.
 * CreateConfiguration passes the current SectionName on; GetConfigurationSection looks the path up
 * and throws if nothing of the expected section type is found there.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Extracts authentication configuration from configuration source.
    /// </summary>
    public class PnaAuthenticationConfigurationParser
    {
        private const string DefaultSectionName = "obrotro.deliveryservices/pnaProtocolAuthentication";

        /// <summary>
        /// Set by the first successful load and returned by every later call.
        /// </summary>
        private PnaAuthenticationSection pnaConfiguration;
        private string sectionName;

        /// <summary>
        /// Initializes a new instance of the <see cref="PnaAuthenticationConfigurationParser"/> class.
        /// </summary>
        public PnaAuthenticationConfigurationParser()
        {
            this.sectionName = DefaultSectionName;
        }

        #region public properties

        /// <summary>
        /// Gets or sets SectionName.
        /// </summary>
        public string SectionName
        {
            get
            {
                return this.sectionName;
            }

            set
            {
                // Both null and empty names are rejected with ArgumentOutOfRangeException, not
                // ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                this.sectionName = value;
            }
        }

        #endregion

        #region public functions

        public PnaAuthenticationSection CreateConfiguration()
        {
            return this.CreateConfigurationFromSection(SectionName);
        }

        /// <summary>
        /// Memoized: once a section is cached, a call with a different sectionPath still returns
        /// the first one, and changing SectionName has no further effect. If the lookup throws, the
        /// field stays null, so the next call tries again.
        /// </summary>
        public PnaAuthenticationSection CreateConfigurationFromSection(string sectionPath)
        {
            return this.pnaConfiguration ?? (this.pnaConfiguration = GetConfigurationSection(sectionPath));
        }

        #endregion

        #region private functions

        private static PnaAuthenticationSection GetConfigurationSection(string sectionPath)
        {
            ConfigurationSection configSection = ConfigurationUtil.GetSection(sectionPath);
            // The "as" cast yields null both when the section is absent and when it is of another
            // type, so both cases raise ConfigurationErrorsException naming the path.
            var section = configSection as PnaAuthenticationSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format(Properties.Resources.InvalidSection, sectionPath));
            }

            return section;
        }

        #endregion
    }
}
