/*
 * Describes one named persistent dictionary in configuration: its location, flush interval and
 * nested replication settings. It converts both ways with ReplicatedDataStore: Set copies a data
 * store into the element, and Get builds a new data store from it. Both hand the replication part
 * to ReplicationElement. The PersistentDictionarySettings property builds the runtime settings on
 * first read and caches them.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Replication = Obrotro.StoreFront.Model.WindowsServices.Common.Replication;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    public class PersistentDictionaryElement : ConfigurationElement, IConfigManagement
    {
        #region Constants/Statics

        private const string NamePropertyName = "name";
        private const string LocationPropertyName = "location";
        private const string FlushIntervalPropertyName = "flush";
        private const string ReplicationElementName = "replication";
        private PersistentDictionarySettings persistentDictionarySettings;
        #endregion

        #region Configuration Properties

        /// <summary>
        /// Name is marked as the element's key, and it also keys the settings dictionary that the
        /// collection builds.
        /// </summary>
        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public virtual string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(LocationPropertyName, IsRequired = true)]
        public virtual string Location
        {
            get { return (string)this[LocationPropertyName]; }
            set { this[LocationPropertyName] = value; }
        }

        /// <summary>
        /// When the attribute is absent, the string default is converted to a TimeSpan of 15
        /// minutes.
        /// </summary>
        [ConfigurationProperty(FlushIntervalPropertyName, IsRequired = false, DefaultValue = "00:15:00")]
        public virtual TimeSpan FlushInterval
        {
            get { return (TimeSpan) this[FlushIntervalPropertyName]; }
            set { this[FlushIntervalPropertyName] = value; }
        }

        [ConfigurationProperty(ReplicationElementName, IsRequired = false)]
        public ReplicationElement ReplicationConfiguration 
        { 
            get { return this[ReplicationElementName] as ReplicationElement; }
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
                // Built once and cached. Location is expanded with environment variables here,
                // whereas Get returns the unexpanded value. Calling Set after the first read does
                // not refresh this cache.
                return persistentDictionarySettings ?? (persistentDictionarySettings = new PersistentDictionarySettings
                {
                    ReplicationSettings = ReplicationConfiguration.ReplicationSettings,
                    Location = System.Environment.ExpandEnvironmentVariables(Location),
                    FlushInterval = FlushInterval
                });
            }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var dataStore = configurationObject as ReplicatedDataStore;
            if (dataStore == null)
            {
                throw new NullReferenceException("ReplicatedDataStore");
            }
            // Name, location and flush are copied directly. The nested replication data is written
            // into the existing replication element instead of replacing it.
            Name = dataStore.Name;
            Location = dataStore.Location;
            FlushInterval = dataStore.Flush;
            ReplicationConfiguration.Set(dataStore.Replication);
        }

        public IConfigObject Get()
        {
            // Returns a new data store on each call, with the replication element's result cast to
            // Replication.
            return new ReplicatedDataStore
            {
                Name = Name,
                Location = Location, 
                Flush = FlushInterval, 
                Replication = (Replication) ReplicationConfiguration.Get()
            };
        }

        #endregion
    }
}
