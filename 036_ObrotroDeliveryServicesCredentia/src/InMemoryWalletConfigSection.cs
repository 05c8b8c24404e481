/*
 * Maps the wallet's configuration section attributes and child elements onto typed properties. It
 * converts them one way into InMemoryCredentialWalletSettings, which is built once and cached. For
 * configuration management, Set copies an InMemoryCredentialWallet model into the section, and Get
 * builds a fresh model from the current section values.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.StoreFront.Model.WindowsServices.CredentialWallet;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    
    public class InMemoryWalletConfigSection : ConfigurationSection, IConfigManagementSection
    {
        private const string ReplicationFactoryPropertyName = "replicationFactory";
        private const string ReplicateOnWritePropertyName = "replicateOnWrite";
        private const string DelayReplicationStartPropertyName = "delayStart";
        private const string PeriodicSyncPropertyName = "periodicSync";
        private const string EndpointElementName = "endpoint";
        private const string ResolverElementName = "resolver";
        /// <summary>
        /// Filled on the first read of InMemoryCredentialWalletSettings and not reset by Set, so
        /// later changes to the section are not reflected in the returned object.
        /// </summary>
        private InMemoryCredentialWalletSettings inMemoryWalletSettings;

        [ConfigurationProperty(ReplicateOnWritePropertyName, DefaultValue = false, IsRequired = false)]
        public bool ReplicateOnWrite
        {
            get
            {
                return (bool)base[ReplicateOnWritePropertyName];
            }
            set
            {
                base[ReplicateOnWritePropertyName] = value;
            }
        }

        /// <summary>
        /// Required, so configuration loading rejects a section without this attribute.
        /// </summary>
        [ConfigurationProperty(ReplicationFactoryPropertyName, IsRequired = true)]
        public virtual string ReplicationFactoryName
        {
            get
            {
                return (string)base[ReplicationFactoryPropertyName];
            }
            set
            {
                base[ReplicationFactoryPropertyName] = value;
            }
        }

        /// <summary>
        /// The string default converts to a one-second TimeSpan, so IsReplicationStartDelayed is
        /// true unless the attribute is set to 00:00:00.
        /// </summary>
        [ConfigurationProperty(DelayReplicationStartPropertyName, DefaultValue = "00:00:01", IsRequired = false)]
        public TimeSpan DelayReplicationStartTime
        {
            get
            {
                return (TimeSpan)base[DelayReplicationStartPropertyName];
            }
            set
            {
                base[DelayReplicationStartPropertyName] = value;
            }
        }

        /// <summary>
        /// With this 30-minute default, periodic synchronisation is on unless the attribute is set
        /// to zero, which makes Replicate true even when replicateOnWrite is false.
        /// </summary>
        [ConfigurationProperty(PeriodicSyncPropertyName, DefaultValue = "00:30:00", IsRequired = false)]
        public TimeSpan SynchronisationPeriod
        {
            get
            {
                return (TimeSpan)base[PeriodicSyncPropertyName];
            }
            set
            {
                base[PeriodicSyncPropertyName] = value;
            }
        }

        [ConfigurationProperty(EndpointElementName, IsRequired = true)]
        public EndpointElement EndpointSettings
        {
            get
            {
                // The "as" cast returns null rather than throwing if the stored element is not an
                // EndpointElement.
                return base[EndpointElementName] as EndpointElement;
            }
            set
            {
                base[EndpointElementName] = value;
            }
        }

        [ConfigurationProperty(ResolverElementName, IsRequired = false)]
        public PeerResolverElement Resolver
        {
            get
            {
                return base[ResolverElementName] as PeerResolverElement;
            }
            set
            {
                base[ResolverElementName] = value;
            }
        }

        /// <summary>
        /// System.Configuration marks sections loaded from a config file read-only and throws on
        /// property assignment; overriding this to false lets Set write the values below.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        public InMemoryCredentialWalletSettings InMemoryCredentialWalletSettings
        {
            get
            {
                // The settings copy takes the endpoint and resolver from the nested elements' own
                // settings rather than the elements themselves, and the null-coalescing assignment
                // keeps returning that first instance.
                return this.inMemoryWalletSettings ??
                       (this.inMemoryWalletSettings = new InMemoryCredentialWalletSettings
                                                          {
                                                              ReplicationFactoryName = this.ReplicationFactoryName,
                                                              Endpoint = this.EndpointSettings.Endpoint,
                                                              DelayReplicationStart = this.DelayReplicationStartTime,
                                                              SynchronisationPeriod = this.SynchronisationPeriod,
                                                              ReplicateOnWrite = this.ReplicateOnWrite,
                                                              ResolverSettings = this.Resolver.ResolverSettings
                                                          });
            }
        }

        /// <summary>
        /// Copies a model object into the section: nested endpoint and resolver elements update
        /// themselves through their own Set, then the scalar attributes are assigned.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            // A null argument and an object of the wrong type are reported with different
            // exception types.
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var inMemoryCredentialWallet = configurationObject as InMemoryCredentialWallet;
            if (inMemoryCredentialWallet == null)
            {
                throw new NullReferenceException("InMemoryCredentialWallet");
            }
            this.EndpointSettings.Set(inMemoryCredentialWallet.Endpoint);
            this.Resolver.Set(inMemoryCredentialWallet.Resolver);
            this.DelayReplicationStartTime = inMemoryCredentialWallet.DelayReplicationStartTime;
            this.ReplicateOnWrite = inMemoryCredentialWallet.ReplicateOnWrite;
            this.ReplicationFactoryName = inMemoryCredentialWallet.ReplicationFactoryName;
            this.SynchronisationPeriod = inMemoryCredentialWallet.SynchronisationPeriod;
        }

        /// <summary>
        /// Builds a new model on each call; the explicit casts throw InvalidCastException if the
        /// nested elements' Get returns another type.
        /// </summary>
        public IConfigObject Get()
        {
            return new InMemoryCredentialWallet
                       {
                           Endpoint = (Obrotro.StoreFront.Model.WindowsServices.Common.Endpoint)this.EndpointSettings.Get(),
                           Resolver = (Obrotro.StoreFront.Model.WindowsServices.Common.Resolver)this.Resolver.Get(),
                           DelayReplicationStartTime = this.DelayReplicationStartTime,
                           ReplicateOnWrite = this.ReplicateOnWrite,
                           ReplicationFactoryName = this.ReplicationFactoryName,
                           SynchronisationPeriod = this.SynchronisationPeriod
                       };
        }

        /// <summary>
        /// The name comes from SectionInformation, i.e. the name under which the section is
        /// registered in the configuration file.
        /// </summary>
        public string SectionName
        {
            get { return SectionInformation.Name; }
        }
    }

}
