/*
 * Holds the configured persistent dictionary elements and converts between them and a
 * ReplicatedDataStores object. Set rebuilds the collection from such an object by clearing it and
 * letting each new PersistentDictionaryElement copy one data store. Get walks the entries the
 * other way and gathers each element's ReplicatedDataStore. PersistentDictionarySettingsDictionary
 * offers a name-to-settings view that is built from the elements on first read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
using Obrotro.StoreFrontConfiguration.Interfaces;
using ReplicatedDataStores = Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore.ReplicatedDataStores;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{    
    /// <summary>
    /// A collection of persistent dictionaries that are configurable
    /// </summary>
    [ConfigurationCollection(typeof(PersistentDictionaryElement))]
    public class PersistentDictionaryCollection : ConfigurationElementCollection<string, PersistentDictionaryElement>, IConfigManagement
    {
        /// <summary>
        /// Cache for PersistentDictionarySettingsDictionary. It stays null until the first read and
        /// is then kept for the life of this collection, because Set does not reset it.
        /// </summary>
        private IDictionary<string, PersistentDictionarySettings> persistentDictionarySettingsDictionary;

        /// <summary>
        /// Index operator to return a specific persistent dictionary element from the collection
        /// </summary>
        /// <param name="key">The key identifying the <see cref="PersistentDictionaryElement"/> to retrieve</param>
        /// <returns>The found <see cref="PersistentDictionaryElement"/> using the key or null</returns>
        public new PersistentDictionaryElement this[string key] { get { return (PersistentDictionaryElement)BaseGet(key); } }

        public IDictionary<string, PersistentDictionarySettings> PersistentDictionarySettingsDictionary
        {
            get
            {
                if (persistentDictionarySettingsDictionary == null)
                {
                    BuildDictionary();
                }
                return persistentDictionarySettingsDictionary;
            }
        }

        private void BuildDictionary()
        {
            // Keys on each element's Name, and ToDictionary throws if two elements share a name.
            // Each value is the element's own lazily cached settings object.
            persistentDictionarySettingsDictionary = this.Cast<PersistentDictionaryElement>().ToDictionary(
                pdElement => pdElement.Name, pdElement => pdElement.PersistentDictionarySettings);
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var datastores = configurationObject as ReplicatedDataStores;
            if (datastores == null)
            {
                throw new NullReferenceException("ReplicatedDataStores");
            }
            // Clearing first makes the collection mirror exactly the given data stores instead of
            // merging them with earlier entries.
            this.Clear();
            foreach (var item in datastores)
            {
                var pde = new PersistentDictionaryElement();
                pde.Set(item);
                Add(pde);
            }
        }

        public IConfigObject Get()
        {
            var datastores = new ReplicatedDataStores();
            // Each entry's Get must return a ReplicatedDataStore, otherwise the cast throws
            // InvalidCastException.
            Entries().ToList().ForEach(ent => datastores.Add((ReplicatedDataStore)ent.Get()));
            return datastores;
        }
    }
}
