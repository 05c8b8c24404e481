namespace Obrotro.StoreFront.Cloud.Authorization
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;

    using Obrotro.StoreFront.Cloud.Authorization.Model;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFrontConfiguration.Manager;
    using Obrotro.StoreFrontConfiguration.Model;


    /// <summary>
    /// Modifies the configuration for a Obrotro Cloud Service Authorization web application.
    /// </summary>
    public class CloudServiceAuthorizationSettings : ConfigBasedFeature
    {
        /// <summary>
        /// The <see cref="ConfigObjectManagerMap"/> instance for the module.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;

        /// <summary>
        /// Initializes static members of the <see cref="CloudServiceAuthorizationSettings"/> class.
        /// </summary>
        static CloudServiceAuthorizationSettings()
        {
            // The "cloudServiceAuthorization" key names the config section that is read into and
            // saved from the Settings property.
            ManagerMap = new ConfigObjectManagerMap
            {
                { "cloudServiceAuthorization", new PropertyConfigObjectManagerMapItem<CloudServiceAuthorizationSettings, ServiceSettings>(x => x.Settings) },
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudServiceAuthorizationSettings"/> class.
        /// </summary>
        /// <param name="siteId">The site ID.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="configuration">
        /// Unlike other settings classes, the configuration should be passed in and be opened using the <see cref="Configuration"/> class
        /// instead of using the <see cref="ConfigurationManager"/> class.  See: msdn.microsoft.com/en-us/library/2tw134k3%28v=vs.80%29.aspx
        /// </param>
        /// <param name="tenantId">The tenant configuration context.</param>
        /// <param name="rootFeatureInstanceId">The root configuration context.</param>
        /// <param name="featureInstanceId">The feature instance which defines the feature configuration context.</param>
        /// <param name="populate">Whether or not the module should attempt to read existing configuration from the configuration object.</param>
        public CloudServiceAuthorizationSettings(long siteId, string virtualPath, Configuration configuration, Guid tenantId, Guid rootFeatureInstanceId, Guid featureInstanceId, bool populate = true)
            : base(configuration, tenantId, featureInstanceId, true)
        {
            // RootInstanceId is set before population so it is available to the rest of
            // construction; the base constructor does not receive it.
            RootInstanceId = rootFeatureInstanceId;
            Initialize(siteId, virtualPath);

            // Passing false leaves Settings unset, which GetCloudeableModel relies on so Clone can
            // supply its own copy.
            if (populate)
            {
                new ConfigObjectManager(ManagerMap).PopulateObjects(configuration, this);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudServiceAuthorizationSettings"/> class.
        /// </summary>
        /// <param name="siteId">The site ID.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="tenantId">The tenant configuration context.</param>
        protected CloudServiceAuthorizationSettings(long siteId, string virtualPath, Guid tenantId)
            : base(tenantId)
        {
            Initialize(siteId, virtualPath);
        }

        /// <summary>
        /// Gets the site ID that the feature is bound to.
        /// </summary>
        public long SiteId { get; private set; }

        /// <summary>
        /// Gets the virtual path that the feature is bound to.
        /// </summary>
        public string VirtualPath { get; private set; }

        /// <summary>
        /// Gets the Id of the root instance
        /// </summary>
        public Guid RootInstanceId { get; private set; }

        /// <summary>
        /// Gets the physical path to the configuration file if it is set.
        /// </summary>
        public string PhysicalPath
        {
            get
            {
                // Without a configuration there is no file, so null is returned instead of a
                // directory.
                return this.Configuration == null ? null : Path.GetDirectoryName(Configuration.FilePath);
            }
        }

        /// <summary>
        /// Gets the Cloud Service Authorization settings
        /// </summary>
        public ServiceSettings Settings { get; private set; }

        /// <summary>
        /// Initializes the site id and virtual path to use.
        /// </summary>
        private void Initialize(long siteId, string virtualPath)
        {
            // A null virtual path is refused on every path that sets it, including reload and
            // re-read.
            if (virtualPath == null)
            {
                throw new ArgumentNullException("virtualPath");
            }

            SiteId = siteId;
            VirtualPath = virtualPath;
        }

        public override void Reload()
        {
            // Re-running Initialize checks the stored virtual path again before the base reload
            // re-reads configuration.
            this.Initialize(this.SiteId, this.VirtualPath);
            base.Reload();
        }

        /// <summary>
        /// Creates a new <see cref="CloudServiceAuthorizationSettings"/> based on this instance.
        /// </summary>
        public override IConfigBasedFeature Clone()
        {
            // The base clone is built from GetCloneableModel, so it must come back as this type;
            // anything else is treated as a failure.
            var clone = base.Clone() as CloudServiceAuthorizationSettings;

            if (clone == null)
            {
                throw new NullReferenceException("CloudServiceAuthorizationSettings");
            }

            clone.RootInstanceId = RootInstanceId;
            // Settings is cloned so edits to the copy do not change this instance; a null Settings
            // would throw here.
            clone.Settings = (ServiceSettings)this.Settings.Clone();
            return clone;
        }
        
        /// <summary>
        /// Gets a cloneable instance of the <see cref="ConfigBasedFeature"/> model.
        /// </summary>
        protected override ConfigBasedFeature GetCloneableModel()
        {
            // populate is false because Clone copies Settings afterwards, so reading the file
            // again would be wasted.
            return new CloudServiceAuthorizationSettings(SiteId, VirtualPath, this.Configuration, this.TenantId, RootInstanceId, this.FeatureInstanceId, populate: false);
        }

        /// <summary>
        /// Reads the configuration object and populates the properties on the class.
        /// </summary>
        protected override void GetConfiguration()
        {
            // Reinitialize in case configuration was previously saved.
            this.Initialize(SiteId, VirtualPath);

            // Settings is read before the base reads its own values so both come from the same
            // configuration object.
            new ConfigObjectManager(ManagerMap).PopulateObjects(this.Configuration, this);

            base.GetConfiguration();
        }

        /// <summary>
        /// Populates the configuration object with the properties defined in the class.
        /// </summary>
        protected override void SetConfiguration()
        {
            // Settings is written into the configuration before the base step, which is where the
            // file is persisted.
            new ConfigObjectManager(ManagerMap).SaveObjects(this.Configuration, this);

            base.SetConfiguration();
        }


        public override string ToString()
        {
            return this.Settings != null
                ? string.Format("{0} {1} {2}", SiteId, VirtualPath, (this.Settings.ServiceUrls != null ? this.Settings.ServiceUrls.ToArrayString(",") : ""))
                : string.Format("{0} {1}", SiteId, VirtualPath);
        }
    }
}
