/*
 * Reads a single persistent dictionary configuration section with a required location and an
 * optional replication element, and turns them into a PersistentDictionarySettings object.
 * GetSection fetches the section by name, and the PersistentDictionarySettings property assembles
 * and caches the settings on first read.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    /// <summary>
    /// Configuration Section for the Persistence Dictionary
    /// </summary>
    public class PersistentDictionaryConfigSection : ConfigurationSection
    {
        #region Constants/Statics

        private const string LocationPropertyName = "location";
        private const string ReplicationElementName = "replication";
        /// <summary>
        /// Cache for PersistentDictionarySettings. It is filled on first read and never cleared, so
        /// later changes to Location or ReplicationConfiguration do not show up through it.
        /// </summary>
        private PersistentDictionarySettings persistentDictionarySettings;

        #endregion

        #region Configuration Properties

        [ConfigurationProperty(LocationPropertyName, IsRequired = true)]
        public virtual string Location
        {
            get { return (string)this[LocationPropertyName]; }
            set { this[LocationPropertyName] = value; }
        }

        [ConfigurationProperty(ReplicationElementName, IsRequired = false)]
        public ReplicationElement ReplicationConfiguration 
        { 
            get { return this[ReplicationElementName] as ReplicationElement;}
            set { this[ReplicationElementName] = value; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Determines if the section is readonly
        /// </summary>
        /// <returns>False as the section can be written too</returns>
        public override bool IsReadOnly()
        {
            return false;
        }

        public PersistentDictionarySettings PersistentDictionarySettings
        {
            get
            {
                // Environment variables in Location are expanded, so %TEMP%\dict becomes the full
                // temp path. FlushInterval is not set here and stays TimeSpan.Zero.
                return persistentDictionarySettings ?? (persistentDictionarySettings = new PersistentDictionarySettings
                {
                    ReplicationSettings = ReplicationConfiguration.ReplicationSettings,
                    Location = System.Environment.ExpandEnvironmentVariables(Location)
                });
            }
        }

        /// <summary>
        /// Retrieves the <see cref="PersistentDictionaryConfigSection"/> for 
        /// this application's default configuration.
        /// </summary>
        /// <returns>Returns the <see cref="PersistentDictionaryConfigSection"/>
        /// or a null.</returns>
        public static PersistentDictionaryConfigSection GetSection(string sectionName)
        {
            // The as cast yields null both when the section is missing and when it has another
            // type.
            return ConfigurationManager.GetSection(sectionName) as PersistentDictionaryConfigSection; 
        }
        #endregion
    }
}
