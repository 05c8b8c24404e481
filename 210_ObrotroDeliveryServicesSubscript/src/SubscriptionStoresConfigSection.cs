/*
 * Defines a writable configuration section whose required dataStores element lists persistent
 * dictionary stores. The section exposes those stores in two ways. The first is a settings object
 * built lazily for dependency building. The second is Get and Set, which pass configuration
 * objects to and from the store collection; Set accepts only a ReplicatedDataStores instance.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
    using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Model;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Contains the configuration settings for the subscriptions data stores part of a service provider.
    /// </summary>
    public class SubscriptionStoresConfigSection : ConfigurationSection, IConfigManagementSection
    {
        private const string StoresName = "dataStores";

        private SubscriptionStoresSettings subscriptionStoresSettings;

        /// <summary>
        /// Because the element is marked IsRequired, the configuration system raises an error when
        /// a loaded section has no dataStores element.
        /// </summary>
        [ConfigurationProperty(StoresName, IsDefaultCollection = false, IsRequired = true)]
        public PersistentDictionaryCollection Stores
        {
            get
            {
                return this[StoresName] as PersistentDictionaryCollection;
            }
        }

        /// <summary>
        /// Returning false allows elements of a loaded section to be changed at runtime, which Set
        /// relies on when it writes into Stores.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        #region Dependency building specific member variables

        public SubscriptionStoresSettings SubscriptionStoresSettings
        {
            get
            {
                // The settings object is built on first read and cached in the field, so every
                // later read returns that same instance.
                return subscriptionStoresSettings ?? (subscriptionStoresSettings = new SubscriptionStoresSettings
                {
                    DictionarySettings = Stores.PersistentDictionarySettingsDictionary
                });
            }
        }

        public static SubscriptionStoresConfigSection GetSection(string sectionName)
        {
            return ConfigurationManager.GetSection(sectionName) as SubscriptionStoresConfigSection;
        }
        #endregion

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new System.ArgumentNullException("configurationObject");
            }

            // Any IConfigObject of another type fails here with a NullReferenceException naming
            // the expected type.
            var replicatedDataStores = configurationObject as ReplicatedDataStores;
            if (replicatedDataStores == null)
            {
                throw new System.NullReferenceException("ReplicatedDataStores");
            }

            this.Stores.Set(replicatedDataStores);
        }

        public IConfigObject Get()
        {
            return this.Stores.Get();
        }

        public string SectionName
        {
            // This is the section's own name, without the name of any enclosing section group.
            get { return this.SectionInformation.Name; }
        }
    }
}
