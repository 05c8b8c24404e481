using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    /// <summary>
    /// A simple Persistent settings parser
    /// </summary>
    public class PersistentDictionarySettingsParser
    {
        /// <summary>
        /// Section path for the settings.
        /// </summary>
        private readonly string sectionPath;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sectionPath">Section path for the configuration it is assumed that this will always be 
        /// *****.location.default</param>
        public PersistentDictionarySettingsParser(string sectionPath)
        {
            // An empty string is rejected too and is also reported as ArgumentNullException.
            if (string.IsNullOrEmpty(sectionPath)) { throw new ArgumentNullException("sectionPath"); }
            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// The creation of all the settings.
        /// </summary>
        /// <returns><see cref="PersistentDictionarySettings"/></returns>
        public PersistentDictionarySettings CreateSettings()
        {
            PersistentDictionaryConfigSection configurationSection = PersistentDictionaryConfigSection.GetSection(sectionPath);
            if (configurationSection == null)
            {
                // Thrown when the section is missing or declared with another type, since
                // GetSection returns null in both cases.
                throw new ConfigurationErrorsException();
            }
            // Every call returns the same cached object held by the section, with FlushInterval
            // left at zero.
            return configurationSection.PersistentDictionarySettings;
        }
    }
}
