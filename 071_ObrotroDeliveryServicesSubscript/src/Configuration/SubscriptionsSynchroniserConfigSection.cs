using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
using Obrotro.StoreFrontConfiguration.Interfaces;
using ConfigurationElementCollectionBase = Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.RemoteClusterElement>;
using Replication = Obrotro.StoreFront.Model.WindowsServices.Common.Replication;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration
{
    /// <summary>
    /// The subscriptions synchroniser's section (obrotro.deliveryservices/subscriptionsSynchronisation): the remote
    /// clusters and stores to pull, the run schedules and the local cluster's notification and state stores.
    /// </summary>
    public class SubscriptionsSynchroniserConfigSection : ConfigurationSection, IConfigManagementSection
    {
        private const string ServiceNamePropertyName = "serviceName";
        private const string RemoteClustersPropertyName = "remoteClusters";
        private const string SchedulesPropertyName = "schedules";
        private const string LocalClusterPropertyName = "localCluster";

        private SubscriptionsSynchroniserSettings subscriptionsSynchroniserSettings;

        /// <summary>
        /// The name of the synchroniser's entry in the service host's hosted services.
        /// </summary>
        [ConfigurationProperty(ServiceNamePropertyName, IsRequired = true)]
        public string ServiceName
        {
            get { return (string)this[ServiceNamePropertyName]; }
            set { this[ServiceNamePropertyName] = value; }
        }

        [ConfigurationProperty(RemoteClustersPropertyName)]
        public RemoteClusterElementCollection RemoteClusters
        {
            get { return (RemoteClusterElementCollection)this[RemoteClustersPropertyName]; }
        }

        [ConfigurationProperty(SchedulesPropertyName)]
        public ScheduleElementCollection Schedules
        {
            get { return (ScheduleElementCollection)this[SchedulesPropertyName]; }
        }

        [ConfigurationProperty(LocalClusterPropertyName)]
        public LocalClusterElement LocalCluster
        {
            get { return (LocalClusterElement)this[LocalClusterPropertyName]; }
        }

        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// Built on first read and cached, like the other services' settings.
        /// </summary>
        public SubscriptionsSynchroniserSettings SubscriptionsSynchroniserSettings
        {
            get
            {
                return subscriptionsSynchroniserSettings ?? (subscriptionsSynchroniserSettings = new SubscriptionsSynchroniserSettings(RemoteClusters, Schedules)
                {
                    ServiceName = ServiceName,
                    DictionarySettings = LocalCluster.SynchronisationStateData.PersistentDictionarySettings,
                    LocalClusterNotificationSettings = LocalCluster.ClusterNotification.ReplicationSettings
                });
            }
        }

        public string SectionName
        {
            get { return this.SectionInformation.Name; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var synchronisation = configurationObject as SubscriptionSynchronization;
            if (synchronisation == null)
            {
                throw new NullReferenceException("SubscriptionSynchronization");
            }
            RemoteClusters.Clear();
            foreach (RemoteCluster remoteCluster in synchronisation.RemoteClusters)
            {
                var clusterElement = new RemoteClusterElement();
                clusterElement.Set(remoteCluster);
                RemoteClusters.Add(clusterElement);
            }
            Schedules.Clear();
            foreach (SynchronizationSchedule schedule in synchronisation.Schedules)
            {
                Schedules.Add(new ScheduleElement { Name = schedule.ScheduleName, Start = schedule.Start, IntervalRepeatMinutes = schedule.IntervalRepeat });
            }
            LocalCluster.ClusterNotification.Set(synchronisation.LocalCluster.ClusterNotfication);
            LocalCluster.SynchronisationStateData.Set(synchronisation.LocalCluster.SynchronisationStateData);
        }

        public IConfigObject Get()
        {
            var synchronisation = new SubscriptionSynchronization();
            RemoteClusters.Entries().ToList().ForEach(clusterElement => synchronisation.RemoteClusters.Add(clusterElement.Get()));
            synchronisation.Schedules.AddRange(Schedules.Entries().Select(schedule =>
                new SynchronizationSchedule { ScheduleName = schedule.Name, Start = schedule.Start, IntervalRepeat = schedule.IntervalRepeatMinutes }));
            synchronisation.LocalCluster.ClusterNotfication = (Replication)LocalCluster.ClusterNotification.Get();
            synchronisation.LocalCluster.SynchronisationStateData = (ReplicatedDataStore)LocalCluster.SynchronisationStateData.Get();
            return synchronisation;
        }
    }

    /// <summary>
    /// One remote cluster, keyed by name, with the stores pulled from it.
    /// </summary>
    public class RemoteClusterElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";
        private const string AddressPropertyName = "address";
        private const string EnabledPropertyName = "enabled";
        private const string AuthenticationModePropertyName = "authenticationMode";
        private const string OpenTimeoutPropertyName = "openTimeout";
        private const string CloseTimeoutPropertyName = "closeTimeout";
        private const string SendTimeoutPropertyName = "sendTimeout";
        private const string StoresPropertyName = "stores";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(AddressPropertyName, IsRequired = true)]
        public string Address
        {
            get { return (string)this[AddressPropertyName]; }
            set { this[AddressPropertyName] = value; }
        }

        [ConfigurationProperty(EnabledPropertyName, DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        [ConfigurationProperty(AuthenticationModePropertyName, DefaultValue = AuthenticationMode.windows)]
        public AuthenticationMode AuthenticationMode
        {
            get { return (AuthenticationMode)this[AuthenticationModePropertyName]; }
            set { this[AuthenticationModePropertyName] = value; }
        }

        [ConfigurationProperty(OpenTimeoutPropertyName, DefaultValue = "00:01:00")]
        public TimeSpan OpenTimeout
        {
            get { return (TimeSpan)this[OpenTimeoutPropertyName]; }
            set { this[OpenTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(CloseTimeoutPropertyName, DefaultValue = "00:01:00")]
        public TimeSpan CloseTimeout
        {
            get { return (TimeSpan)this[CloseTimeoutPropertyName]; }
            set { this[CloseTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(SendTimeoutPropertyName, DefaultValue = "00:10:00")]
        public TimeSpan SendTimeout
        {
            get { return (TimeSpan)this[SendTimeoutPropertyName]; }
            set { this[SendTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(StoresPropertyName)]
        public SynchronisationStoreElementCollection Stores
        {
            get { return (SynchronisationStoreElementCollection)this[StoresPropertyName]; }
        }

        public override bool IsReadOnly()
        {
            return false;
        }

        public void Set(RemoteCluster remoteCluster)
        {
            Name = remoteCluster.Name;
            Address = remoteCluster.Address;
            Enabled = remoteCluster.Enabled;
            AuthenticationMode = (AuthenticationMode)Enum.Parse(typeof(AuthenticationMode), remoteCluster.AuthenticationMode.ToString(), true);
            OpenTimeout = remoteCluster.OpenTimeOut;
            CloseTimeout = remoteCluster.CloseTimeOut;
            SendTimeout = remoteCluster.SendTimeOut;
            Stores.Clear();
            remoteCluster.RemoteStores.ForEach(store => Stores.Add(new SynchronisationStoreElement { Name = store.StoreName, Enabled = store.Enabled }));
        }

        public RemoteCluster Get()
        {
            var remoteCluster = new RemoteCluster
            {
                Name = Name,
                Address = Address,
                Enabled = Enabled,
                AuthenticationMode = (StoreFront.Model.WindowsServices.Common.AuthenticationMode)Enum.Parse(typeof(StoreFront.Model.WindowsServices.Common.AuthenticationMode), AuthenticationMode.ToString(), true),
                OpenTimeOut = OpenTimeout,
                CloseTimeOut = CloseTimeout,
                SendTimeOut = SendTimeout
            };
            remoteCluster.RemoteStores.AddRange(Stores.Entries().Select(store => new RemoteStore { StoreName = store.Name, Enabled = store.Enabled }));
            return remoteCluster;
        }
    }

    [ConfigurationCollection(typeof(RemoteClusterElement))]
    public class RemoteClusterElementCollection : ConfigurationElementCollectionBase
    {
    }

    /// <summary>
    /// A store of a remote cluster, keyed by name, and whether it is pulled.
    /// </summary>
    public class SynchronisationStoreElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";
        private const string EnabledPropertyName = "enabled";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(EnabledPropertyName, DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        public override bool IsReadOnly()
        {
            return false;
        }
    }

    [ConfigurationCollection(typeof(SynchronisationStoreElement))]
    public class SynchronisationStoreElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, SynchronisationStoreElement>
    {
    }

    /// <summary>
    /// A daily run at Start (a time of day), repeated every IntervalRepeatMinutes when that is above zero.
    /// </summary>
    public class ScheduleElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";
        private const string StartPropertyName = "start";
        private const string IntervalRepeatPropertyName = "intervalRepeat";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(StartPropertyName, IsRequired = true)]
        public TimeSpan Start
        {
            get { return (TimeSpan)this[StartPropertyName]; }
            set { this[StartPropertyName] = value; }
        }

        [ConfigurationProperty(IntervalRepeatPropertyName, DefaultValue = 0)]
        public int IntervalRepeatMinutes
        {
            get { return (int)this[IntervalRepeatPropertyName]; }
            set { this[IntervalRepeatPropertyName] = value; }
        }

        public override bool IsReadOnly()
        {
            return false;
        }
    }

    [ConfigurationCollection(typeof(ScheduleElement))]
    public class ScheduleElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, ScheduleElement>
    {
    }

    /// <summary>
    /// The local cluster's notification peer mesh and the replicated store of the synchronisation state.
    /// </summary>
    public class LocalClusterElement : ConfigurationElement
    {
        private const string ClusterNotificationPropertyName = "clusterNotification";
        private const string SynchronisationStateDataPropertyName = "synchronisationStateData";

        [ConfigurationProperty(ClusterNotificationPropertyName)]
        public ReplicationElement ClusterNotification
        {
            get { return (ReplicationElement)this[ClusterNotificationPropertyName]; }
        }

        [ConfigurationProperty(SynchronisationStateDataPropertyName)]
        public PersistentDictionaryElement SynchronisationStateData
        {
            get { return (PersistentDictionaryElement)this[SynchronisationStateDataPropertyName]; }
        }

        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
