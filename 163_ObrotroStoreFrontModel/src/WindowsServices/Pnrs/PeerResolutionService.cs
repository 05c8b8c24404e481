/*
 * Models the peer name resolution service's configuration: a list of hosted services and a peer
 * resolver. The resolver holds replication settings, which hold a list of named clients with URIs.
 * A static map binds the "hostedServices" and "peerResolver" keys to the two properties, and
 * ConfigObjectManager uses it to load them in the constructor and GetConfiguration and to save
 * them in SetConfiguration. Clone takes the base class's copy and replaces both sections with deep
 * copies. Each nested type copies its own children the same way down the chain.
 */
namespace Obrotro.StoreFront.Model.WindowsServices.Pnrs
{
    using System;
    using System.Configuration;
    using System.Linq.Expressions;

    using ConfigurationManager = StoreFrontConfiguration.Manager.ConfigObjectManager;

    using ConfigObjectManager = StoreFrontConfiguration.Manager.ConfigObjectManager;
    using ConfigObjectManagerMap = StoreFrontConfiguration.Manager.ConfigObjectManagerMap;
    using IConfigBasedFeature = StoreFrontConfiguration.Interfaces.IConfigBasedFeature;
    
    using IConfigObjectManagerMapItem = StoreFrontConfiguration.Interfaces.IConfigObjectManagerMapItem;
    using PropertyConfigObjectManagerMapItem = StoreFrontConfiguration.Manager.PropertyConfigObjectManagerMapItem<PeerResolutionService, Common.ServiceHosts>;
    
    using ConfigBasedFeature = StoreFrontConfiguration.Model.ConfigBasedFeature;
    using ServiceHosts = Common.ServiceHosts;

    public class PeerResolutionService : StoreFrontWindowsService
    {
        /// <summary>
        /// Built once in the static constructor and shared by all instances.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;

        public ServiceHosts HostedServices { get; set; }

        public PeerResolver PeerResolver { get; set; }

        /// <summary>
        /// With populate false, the instance keeps an empty resolver and an empty host list and
        /// reads nothing from configuration.
        /// </summary>
        public PeerResolutionService(Configuration configuration, Guid tenantId, Guid featureInstanceId, bool populate = true)
            : base(configuration, tenantId, featureInstanceId)
        {
            this.Initialize();
            if(populate)
            {
                ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
                configManager.PopulateObjects(configuration, this);
            }
        }

        /// <summary>
        /// Replaces both sections with fresh instances. The PeerResolver constructor also creates
        /// an empty Replication, so Replication is never null right after this.
        /// </summary>
        private void Initialize()
        {
            this.PeerResolver = new PeerResolver();
            HostedServices = new ServiceHosts();
        }

        public override void Reload()
        {
            this.Initialize();
            base.Reload();
        }

        /// <summary>
        /// Relies on the base Clone to copy the base-class state. This override then deep-copies
        /// the two sections so the clone shares no mutable objects with the source.
        /// </summary>
        public override IConfigBasedFeature Clone()
        {
            var clone = base.Clone() as PeerResolutionService;
            
            // The `as` cast yields null when the base returns some other type; this is reported as
            // a NullReferenceException naming the type.
            if (clone == null)
            {
                throw new NullReferenceException("PeerResolutionService");
            }

            // Deep copy fields to clone
            clone.PeerResolver = PeerResolver.Clone();
            // Both sections must be non-null here, because Clone is called on each of them.
            clone.HostedServices = this.HostedServices.Clone();
            
            return clone;
        }
        
        /// <summary>
        /// Passes populate false, so building this instance doesn't read configuration; its
        /// sections are filled by the deep copies in Clone.
        /// </summary>
        protected override ConfigBasedFeature GetCloneableModel()
        {
            return new PeerResolutionService(this.Configuration, this.TenantId, this.FeatureInstanceId, false);
        }

        /// <summary>
        /// Clears both sections, fills them from Configuration through the map, then lets the base
        /// class load its own part.
        /// </summary>
        protected override void GetConfiguration()
        {
            this.Initialize();
            
            ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.PopulateObjects(this.Configuration, this);

            base.GetConfiguration();
        }

        /// <summary>
        /// Saves the two mapped sections before the base class saves its own part.
        /// </summary>
        protected override void SetConfiguration()
        {
            ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.SaveObjects(this.Configuration, this);

            base.SetConfiguration();
        }

        static PeerResolutionService()
        {
            // Two entries. A property not listed here is neither loaded nor saved by the manager.
            ConfigObjectManagerMap map = new ConfigObjectManagerMap(null, null, null);
            map.Add("hostedServices", new PropertyConfigObjectManagerMapItem(x => x.HostedServices));
            map.Add("peerResolver", new StoreFrontConfiguration.Manager.PropertyConfigObjectManagerMapItem<PeerResolutionService, PeerResolver>(x => x.PeerResolver));
            ManagerMap = map;
        }
    }

    /// <summary>
    /// Holds only the replication settings; its Clone copies the Replication object rather than
    /// sharing it.
    /// </summary>
    public class PeerResolver : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public Replication Replication { get; set; }

        public PeerResolver()
        {
            this.Replication = new Replication();
        }

        public PeerResolver Clone()
        {
            var clone = new PeerResolver {Replication = this.Replication.Clone()};
            return clone;
        }
    }

    /// <summary>
    /// Name can be set only through the constructor, so a client keeps the name it was created
    /// with.
    /// </summary>
    public class PnrsClient : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public string Name { get; private set; }
        public Uri Uri { get; set; }

        public PnrsClient(string name)
        {
            this.Name = name;
        }

        public PnrsClient Clone()
        {
            // Uri is immutable, so the clone can share the same Uri object.
            var clone = new PnrsClient(Name) {Uri = Uri};
            return clone;
        }
    }

    /// <summary>
    /// A list of clients; Clone copies each client in order, and an empty list clones to an empty
    /// list.
    /// </summary>
    public class PnrsClients : System.Collections.Generic.List<PnrsClient>, StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public PnrsClients Clone()
        {
            var clonedPnrs = new PnrsClients();
            this.ForEach(client => clonedPnrs.Add(client.Clone()));
            return clonedPnrs;
        }
    }

    /// <summary>
    /// The default constructor leaves Clients null. Clone calls Clients.Clone, so Clients must be
    /// assigned before a Replication is copied.
    /// </summary>
    public class Replication : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public bool Replicate { get; set; }
        public PnrsClients Clients { get; set; }

        public Replication Clone()
        {
            var clone = new Replication {Clients = this.Clients.Clone(), Replicate = Replicate};
            return clone;
        }
    }
}
