/*
 * Loads RalbeTiaSettings from application configuration. It looks up the section at SectionPath
 * through ConfigurationUtil, which defaults to "obrotro.deliveryservices/ralbeTia", and requires
 * it to be a RalbeTiaConfigurationSection. It then returns that section's settings object. A
 * missing or wrongly typed section is reported as a ConfigurationErrorsException.
 */
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Helpers;
using System.Configuration;

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Settings
{
    public class RalbeTiaSettingsParser
    {
        public string SectionPath
        {
            get { return InternalSectionPath; }
            // Null or empty values are ignored, so the path previously set, or the default, stays
            // in use.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    InternalSectionPath = value;
                }
            }
        }

        private string InternalSectionPath = "obrotro.deliveryservices/ralbeTia";

        #region Methods

        /// <summary>
        /// Creates a new RalbeTiaSettings parsing the configuration from the .config file
        /// </summary>
        /// <returns>The parsed configuration</returns>
        public RalbeTiaSettings CreateRalbeTiaSettings()
        {
            // Reading RalbeTiaSettings builds the trusted client dictionary, so passphrase
            // unprotection happens during this call.
            RalbeTiaSettings pskSettings = GetConfigurationSection(SectionPath).RalbeTiaSettings;
            if (pskSettings == null)
            {
                throw new ConfigurationErrorsException(Resources.RalbeTiaSettingsNotCreated);
            }
            return pskSettings;
        }

        private static RalbeTiaConfigurationSection GetConfigurationSection(string sectionName)
        {
            // A missing section or one of another type both give null through "as", and the
            // resulting message includes the section name.
            var ralbeTiaSection = ConfigurationUtil.GetSection(sectionName) as RalbeTiaConfigurationSection;
            if (ralbeTiaSection == null)
            {
                throw new ConfigurationErrorsException(string.Format(Resources.InvalidSectionFormat, sectionName));
            }
            return ralbeTiaSection;
        }

        #endregion
    }
}
