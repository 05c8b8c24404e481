/*
 * Models the subscription store service's configuration in three sections: hosted HTTP services,
 * replicated data stores, and synchronisation across clusters. A static map binds the
 * "hostedServices", "subscriptionStores" and "subscriptionsSynchronisation" keys to those
 * properties, and ConfigObjectManager loads or saves them in the constructor, GetConfiguration and
 * SetConfiguration. Each store is tracked by two entries named after its StoreService.ServiceRef:
 * a ServiceHost for HTTP access and a ReplicatedDataStore for peer replication.
 * ConfigureSubscriptionStoreService adds both entries, SetSubscriptionStoreServiceEnabled toggles
 * both, and RemoveStore deletes both. These methods only change the in-memory lists, which reach
 * Configuration when SetConfiguration saves them. The synchronisation types below copy themselves
 * through Clone methods that copy every child collection.
 */
namespace Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.PeerResolvers;

    using ConfigurationManager = StoreFrontConfiguration.Manager.ConfigObjectManager;
    using ConfigObjectManager = StoreFrontConfiguration.Manager.ConfigObjectManager;

    using ConfigObjectManagerMap = StoreFrontConfiguration.Manager.ConfigObjectManagerMap;

    using IConfigBasedFeature = StoreFrontConfiguration.Interfaces.IConfigBasedFeature;
    using IConfigObject = StoreFrontConfiguration.Interfaces.IConfigObject;
    using IConfigObjectManagerMapItem = StoreFrontConfiguration.Interfaces.IConfigObjectManagerMapItem;
    using PropertyConfigObjectManagerMapItem = StoreFrontConfiguration.Manager.PropertyConfigObjectManagerMapItem<SubscriptionStoreService, ReplicatedDataStores>;

    using ConfigBasedFeature = StoreFrontConfiguration.Model.ConfigBasedFeature;

    using Role = Common.Role;
    using ServiceHost = Common.ServiceHost;
    using ServiceHosts = Common.ServiceHosts;
    using StoreService = StoreFront.Model.Store.StoreService;

    [System.ComponentModel.Description(@"A .NET class representing the configuration of a StoreFront Subscriptions Store service")]
    public class SubscriptionStoreService : StoreFrontWindowsService
    {
        /// <summary>
        /// Built once in the static constructor and shared by all instances.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;
        /// <summary>
        /// Written into each replication endpoint as the store name for looking up its server
        /// certificate.
        /// </summary>
        private const string storeFrontCertificateStoreName = "Obrotro Delivery Services";
        /// <summary>
        /// Named-pipe address of the local peer resolver, set as the custom resolver endpoint on
        /// every store this class configures.
        /// </summary>
        private const string pnrsUri = "net.pipe://localhost/Obrotro/PeerResolverService";

        public ServiceHosts HostedServices { get; set; }

        public ReplicatedDataStores SubscriptionDataStores { get; set; }

        public SubscriptionSynchronization SubscriptionSynchronisation { get; set; }

        /// <summary>
        /// With populate false, all three sections stay empty and nothing is read from
        /// configuration.
        /// </summary>
        public SubscriptionStoreService(Configuration configuration, Guid tenantId, Guid featureInstanceId, bool populate = true)
            : base(configuration, tenantId, featureInstanceId)
        {
            this.Initialize();

            if (populate)
            {
                ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
                configManager.PopulateObjects(configuration, this);
            }
        }

        /// <summary>
        /// Available to derived types. It takes only a tenant id, starts with empty sections and
        /// reads no configuration.
        /// </summary>
        protected SubscriptionStoreService(Guid tenantId)
            : base(tenantId)
        {
            this.Initialize();
        }

        /// <summary>
        /// Creates fresh instances of all three sections. SubscriptionSynchronization's constructor
        /// creates its own empty child collections.
        /// </summary>
        private void Initialize()
        {
            this.SubscriptionDataStores = new ReplicatedDataStores();
            this.HostedServices = new ServiceHosts();
            this.SubscriptionSynchronisation = new SubscriptionSynchronization();
        }

        /// <summary>
        /// Resets all three sections before the base reload runs.
        /// </summary>
        public override void Reload()
        {
            this.Initialize();
            base.Reload();
        }

        /// <summary>
        /// Takes the base copy and replaces all three sections with deep copies, so no list or
        /// object is shared with the source.
        /// </summary>
        public override IConfigBasedFeature Clone()
        {
            SubscriptionStoreService clone = base.Clone() as SubscriptionStoreService;

            // The `as` cast yields null when the base returns another type; this is reported as a
            // NullReferenceException naming the type.
            if (clone == null)
            {
                throw new NullReferenceException("SubscriptionStoreService");
            }

            // Deep copy fields to clone
            clone.SubscriptionDataStores = this.SubscriptionDataStores.Clone();
            clone.HostedServices = this.HostedServices.Clone();
            clone.SubscriptionSynchronisation = this.SubscriptionSynchronisation.Clone();

            return clone;
        }

        /// <summary>
        /// Clears the sections, fills them from Configuration through the map, then lets the base
        /// class read its own part.
        /// </summary>
        protected override void GetConfiguration()
        {
            this.Initialize();
            
            ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.PopulateObjects(this.Configuration, this);

            base.GetConfiguration();
        }

        /// <summary>
        /// Saves the three mapped sections before the base class saves its own part.
        /// </summary>
        protected override void SetConfiguration()
        {
            ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.SaveObjects(this.Configuration, this);

            base.SetConfiguration();
        }

        /// <summary>
        /// Passes populate false, so this instance starts empty and receives its sections from
        /// Clone.
        /// </summary>
        protected override ConfigBasedFeature GetCloneableModel()
        {
            return new SubscriptionStoreService(this.Configuration, this.TenantId, this.FeatureInstanceId, false);
        }

        /// <summary>
        /// Sets the enabled state of a subscriptions store in the http service listener
        /// </summary>
        /// <param name="storeService">The store service Id</param>
        /// <param name="enabled">Enable or disable the store</param>
        public void SetSubscriptionStoreServiceEnabled(StoreService storeService, bool enabled)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

            //Change the enabled state of the Http Service Listener
            ServiceHost hostedService =
            this.HostedServices.FirstOrDefault(host => host.ServiceName.Equals(storeService.ServiceRef));
            // When no host's ServiceName equals the ServiceRef, nothing changes and no exception
            // is raised. Only the first match is updated.
            if (hostedService != null)
            {
                hostedService.Enabled = enabled;
            }

            ReplicatedDataStore replicatedDataStore =
                this.SubscriptionDataStores.FirstOrDefault(data => data.Name.Equals(storeService.ServiceRef));
            // The enabled flag maps to Replicate, so disabling stops replication but keeps the
            // data store entry and its settings.
            if (replicatedDataStore != null)
            {
                replicatedDataStore.Replication.Replicate = enabled;
            }
        }

        /// <summary>
        /// Appends one HTTP host and one replicated data store, both named after
        /// storeService.ServiceRef, and checks for no existing entry. A second call for the same
        /// ServiceRef adds another pair, and the FirstOrDefault lookups in the other methods act
        /// only on the first one found.
        /// </summary>
        public void ConfigureSubscriptionStoreService(StoreService storeService, Uri subscriptionStoreUri, X509Certificate2 replicationCertificate, bool enabled)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

            if (subscriptionStoreUri == null)
            {
                throw new ArgumentNullException("subscriptionStoreUri");
            }

            // The certificate supplies only its thumbprint, used both for the server certificate
            // lookup and for the accepted thumbprint list below.
            if (replicationCertificate == null)
            {
                throw new ArgumentNullException("replicationCertificate");
            }

            // Add the http endpoint
            ServiceHost hostedService = new ServiceHost(storeService.ServiceRef)
            {
                Order = 100,
                Endpoint =
                {
                    Uri = subscriptionStoreUri,
                    TransferMode = TransferMode.Streamed,
                    Authentication =
                    {
                        AuthenticationMode = Common.AuthenticationMode.Windows
                    }
                }
            };
            // Adds one authorization role to the new host. The host was set up above with Order
            // 100, streamed transfer and Windows authentication.
            hostedService.Endpoint.Authorization.Roles.Add(new Role("accessSubscriptionStore", "ObrotroSubscriptionsStoreServiceUsers"));

            // The same enabled flag is also used below as the store's Replicate setting, so the
            // two entries start in step.
            hostedService.Enabled = enabled;

            // Add the replication endpoint
            string location = string.Format(@"%APPDATA%\Obrotro\SubscriptionsStore\{0}", storeService.ServiceRef);
            Uri address = new Uri(string.Format("net.p2p://Obrotro-Subscriptions-{0}", storeService.ServiceRef));
            // The nested initializers set properties on the Replication and Endpoint objects the
            // constructor already created, so those must be non-null after construction. Flush is
            // 15 minutes, the replication start delay 5 seconds, and periodic sync 2 hours.
            ReplicatedDataStore replicatedDataStore = new ReplicatedDataStore
            {
                Name = storeService.ServiceRef,
                Location = location,
                Flush = TimeSpan.FromMinutes(15),
                Replication =
                {
                    Replicate = enabled,
                    DelayStart = TimeSpan.FromSeconds(5),
                    PeriodicSync = TimeSpan.FromHours(2),
                    Endpoint =
                    {
                        Uri = address
                    }
                }
            };

            Trace.WriteLine(string.Format("SubscriptionStoreService::AddStoreToSubscriptionStoreService: Configuring the Subscriptions Store Service Client: {0}", storeService.ServiceRef));
            // Points peer resolution at the local resolver address in pnrsUri, using Windows
            // authentication on the client side.
            replicatedDataStore.Replication.Resolver.Mode = PeerResolverMode.Custom;
            replicatedDataStore.Replication.Resolver.ClientEndpoint.Uri = new Uri(SubscriptionStoreService.pnrsUri);
            replicatedDataStore.Replication.Resolver.ClientEndpoint.AuthenticationMode = Common.AuthenticationMode.Windows;
            
            // Peers authenticate with a certificate, identified by the given thumbprint, from the
            // LocalMachine store named by storeFrontCertificateStoreName.
            replicatedDataStore.Replication.Endpoint.Authentication.AuthenticationMode = Common.AuthenticationMode.Certificate;
            replicatedDataStore.Replication.Endpoint.Authentication.ServerCertificate.Thumbprint = replicationCertificate.Thumbprint;
            replicatedDataStore.Replication.Endpoint.Authentication.ServerCertificate.StoreName = SubscriptionStoreService.storeFrontCertificateStoreName;
            replicatedDataStore.Replication.Endpoint.Authentication.ServerCertificate.StoreLocation = StoreLocation.LocalMachine;

            Trace.WriteLine(string.Format("SubscriptionStoreService::AddStoreToSubscriptionStoreService: Setting Authorization Certificate: {0}", storeService.ServiceRef));
            // The same thumbprint is also registered, under the name "SubscriptionsStore", in the
            // endpoint's accepted thumbprint list.
            replicatedDataStore.Replication.Endpoint.Authentication.Thumbprints.Add(new Common.Thumbprint("SubscriptionsStore")
            {
                ThumbprintValue = replicationCertificate.Thumbprint
            });

            // Add the replication client & http endpoint to the subscription store service
            this.SubscriptionDataStores.Add(replicatedDataStore);
            // Both entries are appended only after they are fully built, so an earlier argument
            // exception leaves both lists unchanged.
            this.HostedServices.Add(hostedService);
        }

        /// <summary>
        /// Removes the first host and the first data store whose names equal ServiceRef. Missing
        /// entries are ignored, and any later duplicates remain.
        /// </summary>
        public void RemoveStore(StoreService storeService)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

            //Removes Http Service Listener
            ServiceHost hostedService =
            this.HostedServices.FirstOrDefault(hs => hs.ServiceName.Equals(storeService.ServiceRef));
            if (hostedService != null)
            {
                this.HostedServices.Remove(hostedService);
            }

            ReplicatedDataStore replicatedDataStore =
                this.SubscriptionDataStores.FirstOrDefault(ds => ds.Name.Equals(storeService.ServiceRef));
            if (replicatedDataStore != null)
            {
                this.SubscriptionDataStores.Remove(replicatedDataStore);
            }
        }

        static SubscriptionStoreService()
        {
            // Three entries. A section not listed here is neither loaded nor saved.
            ConfigObjectManagerMap map = new ConfigObjectManagerMap(null, null, null);
            map.Add("hostedServices", new StoreFrontConfiguration.Manager.PropertyConfigObjectManagerMapItem<SubscriptionStoreService, ServiceHosts>(x => x.HostedServices));
            map.Add("subscriptionStores", new PropertyConfigObjectManagerMapItem(x => x.SubscriptionDataStores));
            map.Add("subscriptionsSynchronisation", new StoreFrontConfiguration.Manager.PropertyConfigObjectManagerMapItem<SubscriptionStoreService, SubscriptionSynchronization>(x => x.SubscriptionSynchronisation));
            ManagerMap = map;
        }
    }
    
    /// <summary>
    /// The constructor creates empty remote clusters, schedules and local cluster, so Clone can
    /// call Clone on each without null checks on a fresh instance.
    /// </summary>
    public class SubscriptionSynchronization: IConfigObject
    {
        public RemoteClusters RemoteClusters { get; set; }

        public LocalCluster LocalCluster { get; set; }

        public SynchronizationSchedules Schedules { get; set; }

        public SubscriptionSynchronization()
        {
            RemoteClusters = new RemoteClusters();
            this.Schedules = new SynchronizationSchedules();
            this.LocalCluster = new LocalCluster();
        }

        public SubscriptionSynchronization Clone()
        {
            SubscriptionSynchronization clone = new SubscriptionSynchronization
            {
                RemoteClusters = this.RemoteClusters.Clone(),
                Schedules = this.Schedules.Clone(),
                LocalCluster = this.LocalCluster.Clone()
            };
            return clone;
        }
    }

    /// <summary>
    /// Defaults: a 10-minute send timeout and 1-minute open and close timeouts. Clone copies the
    /// value settings and deep-copies RemoteStores.
    /// </summary>
    public class RemoteCluster : IConfigObject
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public bool Enabled { get; set; }

        public Common.AuthenticationMode AuthenticationMode { get; set; }

        public RemoteStores RemoteStores { get; set; }

        public TimeSpan OpenTimeOut { get; set; }

        public TimeSpan CloseTimeOut { get; set; }

        public TimeSpan SendTimeOut { get; set; }

        public RemoteCluster()
        {
            RemoteStores = new RemoteStores();
            this.SendTimeOut = TimeSpan.FromMinutes(10);
            this.OpenTimeOut = TimeSpan.FromMinutes(1);
            this.CloseTimeOut = TimeSpan.FromMinutes(1);
        }

        public RemoteCluster Clone()
        {
            RemoteCluster clone = new RemoteCluster
                                {
                                    Name = this.Name,
                                    Address = this.Address,
                                    Enabled = this.Enabled,
                                    AuthenticationMode = this.AuthenticationMode,
                                    RemoteStores = RemoteStores.Clone(),
                                    OpenTimeOut = this.OpenTimeOut,
                                    CloseTimeOut = this.CloseTimeOut,
                                    SendTimeOut = this.SendTimeOut
                                };
            return clone;
        }
    }

    /// <summary>
    /// Enforces unique cluster names, compared with OrdinalIgnoreCase. Adding "East" and then
    /// "east" throws.
    /// </summary>
    public class RemoteClusters : Collection<RemoteCluster>, IConfigObject
    {
        public RemoteClusters Clone()
        {
            var clonedClusters = new RemoteClusters();
            // Each copy goes through Add, and so through InsertItem's name check. A source whose
            // names are already unique clones without error.
            this.Items.ToList().ForEach(member => clonedClusters.Add(member.Clone()));
            return clonedClusters;
        }

        /// <summary>
        /// Collection&lt;T&gt; routes both Add and Insert through this method, so the
        /// duplicate-name check covers both.
        /// </summary>
        protected override void InsertItem(int index, RemoteCluster item)
        {
            if (this.Items.Any(rc => rc.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase)))
            {
                // Raised as a plain Exception carrying the duplicate name, and the item is not
                // inserted.
                throw new Exception(String.Format("Remote Clusters already contain a cluster named '{0}'", item.Name));
            }
            
            base.InsertItem(index, item);
        }
    }
    
    /// <summary>
    /// Holds a schedule name, a start offset and a repeat count; Clone copies all three values.
    /// </summary>
    public class SynchronizationSchedule : IConfigObject
    {
        public string ScheduleName { get; set; }

        public TimeSpan Start { get; set; }

        public int IntervalRepeat { get; set; }

        public SynchronizationSchedule Clone()
        {
            SynchronizationSchedule clone = new SynchronizationSchedule
            {
                ScheduleName = ScheduleName,  
                Start = Start,
                IntervalRepeat = IntervalRepeat,
            };
            
            return clone;
        }
    }

    /// <summary>
    /// A list of schedules; Clone copies each schedule in order, and an empty list clones to an
    /// empty list.
    /// </summary>
    public class SynchronizationSchedules : List<SynchronizationSchedule>, IConfigObject
    {
        public SynchronizationSchedules Clone()
        {
            var clonedSchedules = new SynchronizationSchedules();
            this.ForEach(sch => clonedSchedules.Add(sch.Clone()));
            return clonedSchedules;
        }
    }

    /// <summary>
    /// Holds a store name and its enabled flag; Clone copies both values.
    /// </summary>
    public class RemoteStore : IConfigObject
    {
        public string StoreName { get; set; }

        public bool Enabled { get; set; }

        public RemoteStore Clone()
        {
            RemoteStore clone = new RemoteStore
            {
                StoreName = StoreName, 
                Enabled = Enabled
            };
            return clone;
        }
    }
}
