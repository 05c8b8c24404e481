/*
 * Models the service monitor's configuration as a list of hosted services, with the monitor URL
 * taken from the first host's endpoint. A static map binds the "hostedServices" key to the
 * HostedServices property. The constructor and GetConfiguration use a ConfigObjectManager over
 * that map to fill the list from the Configuration, and SetConfiguration uses one to save it.
 * Initialize replaces the list with an empty one before each load. Clone deep-copies the list onto
 * the copy made by the base class, which starts from the unpopulated instance returned by
 * GetCloneableModel.
 */
namespace Obrotro.StoreFront.Model.WindowsServices.ServiceMonitor
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Linq.Expressions;

    using ConfigurationManager = StoreFrontConfiguration.Manager.ConfigObjectManager;
    using ConfigObjectManager = StoreFrontConfiguration.Manager.ConfigObjectManager;
    using ConfigObjectManagerMap = StoreFrontConfiguration.Manager.ConfigObjectManagerMap;
    using IConfigBasedFeature = StoreFrontConfiguration.Interfaces.IConfigBasedFeature;
    using IConfigObjectManagerMapItem = StoreFrontConfiguration.Interfaces.IConfigObjectManagerMapItem;
    using PropertyConfigObjectManagerMapItem = StoreFrontConfiguration.Manager.PropertyConfigObjectManagerMapItem<MonitorService, Common.ServiceHosts>;

    using ConfigBasedFeature = StoreFrontConfiguration.Model.ConfigBasedFeature;
    
    using ServiceHosts = Common.ServiceHosts;

    /// <summary>
    /// Store Service Monitor service configuration
    /// </summary>
    public class MonitorService : StoreFrontWindowsService
    {
        /// <summary>
        /// Built once in the static constructor and shared by all instances.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;

        public ServiceHosts HostedServices { get; set; }

        /// <summary>
        /// Reads the first hosted service. First() throws InvalidOperationException when the list
        /// is empty, for example on an instance built with populate false or through the protected
        /// constructor.
        /// </summary>
        public Uri ServiceUrl
        {
            get { return this.HostedServices.First().Endpoint.Uri; }
        }

        /// <summary>
        /// With populate false, HostedServices stays empty, so ServiceUrl throws until hosts are
        /// added.
        /// </summary>
        public MonitorService(Configuration configuration, Guid tenantId, Guid featureInstanceId, bool populate = true)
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
        /// Available to derived types. It takes only a tenant id, starts with an empty host list
        /// and reads no configuration.
        /// </summary>
        protected MonitorService(Guid tenantId)
            : base(tenantId)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.HostedServices = new ServiceHosts();
        }
        
        /// <summary>
        /// Empties the host list before the base reload runs.
        /// </summary>
        public override void Reload()
        {
            this.Initialize();
            base.Reload();
        }

        /// <summary>
        /// The base copy is cast back to this type; a failed cast is reported as a
        /// NullReferenceException naming the type.
        /// </summary>
        public override IConfigBasedFeature Clone()
        {
            MonitorService clone = base.Clone() as MonitorService;

            if (clone == null)
            {
                throw new NullReferenceException("MonitorService");
            }

            // Deep copy fields to clone
            clone.HostedServices = this.HostedServices.Clone();

            return clone;
        }

        /// <summary>
        /// Clears the host list, fills it from Configuration, then lets the base class read its own
        /// part.
        /// </summary>
        protected override void GetConfiguration()
        {
            this.Initialize();
            
            ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.PopulateObjects(this.Configuration, this);

            base.GetConfiguration();
        }

        /// <summary>
        /// Saves the hosted services before the base class saves its own part.
        /// </summary>
        protected override void SetConfiguration()
        {
            ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.SaveObjects(this.Configuration, this);

            base.SetConfiguration();
        }

        /// <summary>
        /// Passes populate false, so this instance starts empty and is filled by Clone rather than
        /// by reading configuration.
        /// </summary>
        protected override ConfigBasedFeature GetCloneableModel()
        {
            return new MonitorService(this.Configuration, this.TenantId, this.FeatureInstanceId, false);
        }

        static MonitorService()
        {
            // One entry, so HostedServices is the only section this type loads and saves.
            ConfigObjectManagerMap map = new ConfigObjectManagerMap(null, null, null);
            map.Add("hostedServices", new PropertyConfigObjectManagerMapItem(x => x.HostedServices));
            ManagerMap = map;
        }
    }
}
