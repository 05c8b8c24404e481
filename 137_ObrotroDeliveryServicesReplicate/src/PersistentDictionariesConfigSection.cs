using System.Configuration;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    /// <summary>
    /// Configuration section for the Persistent Dictionaries
    /// </summary>
    public class PersistentDictionariesConfigSection : ConfigurationSection
    {
        #region Constants/Statics

        // Define Declarative configuration section elements
        private const string DictionariesCollectionName = "dictionaries";

        #endregion

        #region Configuration Properties

        /// <summary>
        /// Gets the <see cref="PersistentDictionaryCollection"/> associated with this section.
        /// </summary>
        [ConfigurationProperty(DictionariesCollectionName, IsDefaultCollection = true, IsRequired = true)]
        public PersistentDictionaryCollection Dictionaries
        { 
            // The "as" cast yields null instead of throwing if the stored value is not a
            // PersistentDictionaryCollection.
            get { return this[DictionariesCollectionName] as PersistentDictionaryCollection; } 
        }

        #endregion

        #region Methods
        /// <summary>
        /// Determines if the section is readonly
        /// </summary>
        /// <returns>False as the section can be written too</returns>
        public override bool IsReadOnly()
        {
            // Returning false lets Set calls on nested elements assign properties.
            // System.Configuration otherwise rejects writes to sections obtained through
            // ConfigurationManager.GetSection.
            return false;
        }

        /// <summary>
        /// Retrieves the <see cref="PersistentDictionariesConfigSection"/> for 
        /// this application's default configuration.
        /// </summary>
        /// <returns>Returns the <see cref="PersistentDictionariesConfigSection"/>
        /// or a null.</returns>
        public static PersistentDictionariesConfigSection GetSection(string sectionName)
        {
            // Null covers two cases: no section has this name, or the section is declared with
            // another type.
            return ConfigurationManager.GetSection(sectionName) as PersistentDictionariesConfigSection; 
        }
        #endregion
    }
}
