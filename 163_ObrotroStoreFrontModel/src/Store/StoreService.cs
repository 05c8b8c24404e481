/*
 * Holds the configuration of one Store web service and moves it between the service's Web.config
 * and typed sub-objects. A static map, built once in the static constructor, links each config
 * section name to a property; ConfigObjectManager uses it to fill those properties when loading
 * (the public constructor, GetConfiguration) and to write them back in SetConfiguration. The
 * DazzleResources.DataSource connection string and the appSettings section are read separately.
 * Initialize swaps every sub-object for an empty default before each fill, so a load never builds
 * on earlier values. The IAuthenticatedService methods link this store to an authentication
 * service, or unlink it, by exchanging certificates, trusted issuers and relying parties, then
 * save.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Model.Workflow;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Manager;
using Obrotro.StoreFrontConfiguration.Model;
using System.ComponentModel;
using Obrotro.StoreFront.Model.SessionManager;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Model.Common;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A .NET class representing the configuration of a StoreFront Store service
    /// </summary>
    [Description("A .NET class representing the configuration of a StoreFront Store service")]
    public class StoreService : StoreFrontWebService, IAuthenticatedService
    {
        /// <summary>
        /// Display name of the token manager that serves as this store's consumer service;
        /// ConsumerService and ServiceTokenCertificate find it with string.Equals, an exact,
        /// case-sensitive ordinal match.
        /// </summary>
        private const string StoreConsumerName = "Dazzle Resource Consumer";

        /// <summary>
        /// Shared by all instances and built once in the static constructor; each entry says which
        /// property a Web.config section fills and is saved from.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;
        /// <summary>
        /// Backing field, so the FarmsConfiguration setter can point the assigned object back at
        /// this service.
        /// </summary>
        private FarmsConfiguration farmsConfiguration;

        /// <summary>
        /// Creates a StoreService class from the store service configuration.
        /// </summary>
        /// <param name="siteId">The Id of the parent WebSite.</param>
        /// <param name="virtualPath">Path to the service shortname.</param>
        /// <param name="friendlyName">FriendlyName for the store service.</param>
        /// <param name="configuration">The Web.config configuration for the store service.</param>
        /// <param name="tenantId"></param>
        /// <param name="featureInstanceId"></param>
        /// <param name="featureData"></param>
        /// <param name="populate"></param>
        public StoreService(long siteId, string virtualPath, string friendlyName, System.Configuration.Configuration configuration,
            Guid tenantId,Guid featureInstanceId, Dictionary<string, string> featureData,  bool populate = true)
            : base(siteId, virtualPath, friendlyName, configuration, tenantId, featureInstanceId,featureData, true)
        {
            // Defaults come first, so any property whose section is absent from Web.config holds
            // an empty object rather than null.
            this.Initialize();
            // With populate false, as GetCloneableModel passes, Web.config is not read here and
            // FeatureData keeps the empty dictionary from Initialize; the caller fills the
            // properties itself.
            if (populate)
            {
                // Sections are mapped onto properties first; the connection string and FeatureData
                // are then set outside the map.
                new ConfigObjectManager(ManagerMap).PopulateObjects(configuration, this);
                this.GetConnectionStrings();
                this.FeatureData = featureData;
            }
        }

        /// <summary>
        /// Reads no configuration: the new instance holds only the defaults from Initialize.
        /// </summary>
        protected StoreService(long siteId, string virtualPath, string friendlyName, Guid tenantId) : base(siteId, virtualPath, friendlyName, tenantId)
        {
            this.Initialize();
        }

        /// <summary>
        /// Gives every sub-object a new default instance; SubscriptionStoreClient,
        /// DatabaseConnectionString and AppSettings are not touched, so they keep whatever value
        /// they already had.
        /// </summary>
        private void Initialize()
        {
            // Goes through the property setter, so the new FarmsConfiguration also gets this
            // service as its ParentService.
            this.FarmsConfiguration = new FarmsConfiguration();
            this.UserFarmMappings = new UserFarmMappings();
            this.Resources = new Resources();
            this.Subscription = new Subscription();
            this.Gateways = new StoreGateways();
            this.GatewayService = new CloudGatewayService();
            this.OptimalGatewaysForFarms = new OptimalGatewaysForFarms();
            this.GotoApplications = new GotoApplications();
            this.DiscoveryService = new DiscoveryService();
            this.PNA = new Pna();
            this.Service = new Service();
            this.Authentication = new Authentication();
            this.StoreResources = new StoreResources();
            this.Workflow = new WorkflowAdaptors();
            this.IcaLaunchDefaults = new IcaLaunchDefaults();
            this.IcaFileSigning = new IcaFileSigning();
            this.GatewayService = new CloudGatewayService();
            this.SessionManagerSettings = new SessionManagerSettings();
            this.FeatureData = new Dictionary<string, string>();
            this.StoreSettings = new StoreSettings();
        }

        public Service Service { get; set; }

        public FarmsConfiguration FarmsConfiguration
        {
            get { return this.farmsConfiguration; }
            set
            {
                this.farmsConfiguration = value;
                // The value cannot be null, because ParentService is set on it right away; a null
                // value throws NullReferenceException.
                this.farmsConfiguration.ParentService = this;
            }
        }

        public UserFarmMappings UserFarmMappings { get; set; }
        public Authentication Authentication { get; set; }
        public Subscription Subscription { get; set; }
        public StoreGateways Gateways { get; set; }
        public CloudGatewayService GatewayService { get; set; }
        public OptimalGatewaysForFarms OptimalGatewaysForFarms { get; set; }
        public GotoApplications GotoApplications { get; set; }
        public DiscoveryService DiscoveryService { get; set; }
        public Pna PNA { get; set; }
        public Resources Resources { get; set; }
        public StoreResources StoreResources { get; set; }
        public WorkflowAdaptors Workflow { get; set; }
        public SubscriptionStoreClient SubscriptionStoreClient { get; set; }
        public IcaLaunchDefaults IcaLaunchDefaults { get; set; }
        public IcaFileSigning IcaFileSigning { get; set; }
        public DatabaseConnectionString DatabaseConnectionString { get; set; }
        public AppSettingsSection AppSettings { get; private set; }
        public SessionManagerSettings SessionManagerSettings { get; set; }
        public StoreSettings StoreSettings { get; set; }

        /// <summary>
        /// Gets the Id of the consumer service (generated by the authentication service).
        /// </summary>
        public string ServiceId
        {
            // With no consumer token manager this returns Guid.Empty as a string, not null, so
            // callers always get a string.
            get
            {
                if (this.ConsumerService == null)
                {
                    return Guid.Empty.ToString();
                }
                return this.ConsumerService.Id;
            }
        }

        /// <summary>
        /// Gets the consumer service for this store service.
        /// </summary>
        public TokenManager ConsumerService
        {
            get
            {
                // Null when no token manager has that display name; with several matches, the
                // first one in list order wins.
                return TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(StoreConsumerName));
            }
        }

        /// <summary>
        /// Gets the service token certificate this store service uses when communicating with an authentication service.
        /// </summary>
        public Certificate ServiceTokenCertificate
        {
            get
            {
                // Same lookup as ConsumerService: the certificate belongs to the consumer token
                // manager.
                var tokenService = TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(StoreConsumerName));
                if (tokenService != null)
                {
                    // First throws InvalidOperationException when no certificate's Id equals the
                    // consumer's DecipherId, so while a consumer exists its decipher certificate
                    // must be in Certificates; null is returned only when there is no consumer.
                    return Certificates.First(cert => cert.Id.Equals(tokenService.TrustedIssuers.DecipherId));
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the authentication service virtual path.
        /// </summary>
        public string AuthenticationServiceVirtualPath
        {
            // Returns the issuer path before "/auth/v1/token", for example
            // "/Obrotro/Auth/auth/v1/token" gives "/Obrotro/Auth". Null when no TokenServiceId
            // entry exists, no token manager matches it, it has no issuers, or the path lacks that
            // segment.
            get
            {
                // look for the token service Id in the common resources
                var tokenServiceId = StoreResources.CommonData.FirstOrDefault(cd => cd.Name.Equals("TokenServiceId"));

                // attempt to find this in the token manager list
                var tokenService = TokenManagers.FirstOrDefault(tm => tokenServiceId != null && tm.Id.Equals(tokenServiceId.Value));
                // Only the first trusted issuer is used; if several were added, later ones are
                // never looked at here.
                if (tokenService != null && tokenService.TrustedIssuers.Any())
                {
                    // get the token issuer endpoint
                    var tokenIssuerUri = new Uri(tokenService.TrustedIssuers.First().Url);

                    // find the virtual path
                    var apos = tokenIssuerUri.AbsolutePath.IndexOf("/auth/v1/token", StringComparison.OrdinalIgnoreCase);
                    // The search ignores case, so a path such as "/Obrotro/Auth/AUTH/V1/TOKEN"
                    // still yields "/Obrotro/Auth"; the Uri constructor above throws if the issuer
                    // Url is not an absolute URI.
                    if (apos == -1)
                    {
                        return null;
                    }

                    // get the auth service url
                    string url = tokenIssuerUri.AbsolutePath.Substring(0, apos);
                    return url;
                }
                return null;
            }
        }

        #region IConfigBasedService Members

        /// <summary>
        /// Reload the store service configuration.
        /// </summary>
        public override void Reload()
        {
            // Resets all sub-objects first, so nothing from before the reload survives unless it
            // is read back; GetConfiguration also calls Initialize when it fills the model.
            this.Initialize();
            base.Reload();
        }

        /// <summary>
        /// Clones the storeservice object
        /// </summary>
        /// <returns></returns>
        public override IConfigBasedFeature Clone()
        {
            // The copy from base.Clone must be a StoreService; any other type ends in
            // NullReferenceException here.
            var clone = base.Clone() as StoreService;
            if (clone == null)
            {
                throw new NullReferenceException("StoreService");
            }

            // Each sub-object is replaced by the result of its own Clone, so the copy shares none
            // of these top-level objects with this instance.
            clone.Subscription = this.Subscription.Clone();
            // Assigning through the setter points the cloned FarmsConfiguration's ParentService at
            // the clone, not at this service.
            clone.FarmsConfiguration = this.FarmsConfiguration.Clone();
            clone.UserFarmMappings = this.UserFarmMappings.Clone();
            clone.GotoApplications = this.GotoApplications.Clone();
            clone.Resources = this.Resources.Clone();
            clone.Gateways = this.Gateways.Clone();
            clone.GatewayService = this.GatewayService.Clone();
            clone.OptimalGatewaysForFarms = this.OptimalGatewaysForFarms.Clone();
            clone.DiscoveryService = this.DiscoveryService.Clone();
            clone.PNA = this.PNA.Clone();
            clone.Service = this.Service.Clone();
            clone.Authentication = this.Authentication.Clone();
            clone.StoreResources = this.StoreResources.Clone();
            clone.Workflow = this.Workflow.Clone();
            clone.SubscriptionStoreClient = this.SubscriptionStoreClient.Clone();
            clone.IcaLaunchDefaults = this.IcaLaunchDefaults.Clone();
            clone.IcaFileSigning = this.IcaFileSigning.Clone();
            // Null when Web.config had no DazzleResources.DataSource entry, so it is cloned only
            // when present.
            clone.DatabaseConnectionString = this.DatabaseConnectionString != null ? this.DatabaseConnectionString.Clone() : null;
            clone.SessionManagerSettings = this.SessionManagerSettings.Clone();
            clone.StoreSettings = this.StoreSettings.Clone();
            return clone;
        }

        /// <summary>
        /// Returns a clone of the storeservice object
        /// </summary>
        /// <returns></returns>
        protected override ConfigBasedFeature GetCloneableModel()
        {
            // Passing populate false keeps the new instance from reading Web.config again; the
            // same Configuration object is passed in, and Clone then copies each sub-object
            // across.
            var storeService = new StoreService(this.SiteId, this.VirtualPath, this.FriendlyName, this.Configuration, this.TenantId, this.FeatureInstanceId, this.FeatureData, false);
            return storeService;
        }

        /// <summary>
        /// Retrieves the configuration of the store service.
        /// </summary>
        protected override void GetConfiguration()
        {
            // Order: reset to defaults, fill the mapped sections, read the connection string,
            // capture appSettings, then let the base class read its own part; unlike the
            // constructor, this also sets AppSettings.
            this.Initialize();
            new ConfigObjectManager(ManagerMap).PopulateObjects(this.Configuration, this);
            this.GetConnectionStrings();
            this.GetAppSettings();
            base.GetConfiguration();
        }

        /// <summary>
        /// Sets the current store service configuration.
        /// </summary>
        protected override void SetConfiguration()
        {
            // Mapped sections are written back first, then the connection string, then the base
            // class part.
            new ConfigObjectManager(ManagerMap).SaveObjects(this.Configuration, this);
            this.SetConnectionStrings();
            base.SetConfiguration();
        }

        #endregion

        private void GetConnectionStrings()
        {
            var cs = this.Configuration.ConnectionStrings;
            // Looks only for the exact, case-sensitive name DazzleResources.DataSource; if it is
            // missing, DatabaseConnectionString is left as it was.
            var setting = cs.ConnectionStrings.Cast<ConnectionStringSettings>().FirstOrDefault(conn => conn.Name.Equals("DazzleResources.DataSource"));
            if (setting != null)
            {
                this.DatabaseConnectionString = new DatabaseConnectionString(setting.Name, setting.ConnectionString, setting.ProviderName);
            }
        }

        private void SetConnectionStrings()
        {
            var cs = this.Configuration.ConnectionStrings;
            // When no connection string is held, Web.config is left unchanged and any existing
            // entry stays in place.
            if (this.DatabaseConnectionString != null)
            {
                var setting = cs.ConnectionStrings.Cast<ConnectionStringSettings>().FirstOrDefault(conn => conn.Name.Equals("DazzleResources.DataSource"));
                if (setting == null)
                {
                    // No entry exists yet, so one is added from the held name, connection string
                    // and provider.
                    cs.ConnectionStrings.Add(new ConnectionStringSettings(this.DatabaseConnectionString.Name, this.DatabaseConnectionString.ConnectionString, this.DatabaseConnectionString.ProviderName));
                }
                else
                {
                    // The existing entry is updated in place, so Web.config never holds two
                    // entries under this name.
                    setting.Name = this.DatabaseConnectionString.Name;
                    setting.ConnectionString = this.DatabaseConnectionString.ConnectionString;
                    setting.ProviderName = this.DatabaseConnectionString.ProviderName;
                }
            }
        }

        private void GetAppSettings()
        {
            this.AppSettings = this.Configuration.AppSettings;
        }

        /// <summary>
        /// Sets the authentication service for this store service.
        /// </summary>
        /// <param name="authenticationService">Authentication service.</param>
        /// <param name="hostbaseUrl">Hostbase url.</param>
        void IAuthenticatedService.SetAuthenticationService(AuthenticationService authenticationService, Uri hostbaseUrl)
        {
            // add the authentication service certificate
            this.Certificates.Add(authenticationService.ServiceTokenCertificate.Clone());
            // ServiceTokenCertificate is read after the auth service's certificate is added; a
            // consumer token manager must already exist and its DecipherId must match a
            // certificate, or this line throws.
            string id = this.ServiceTokenCertificate.Id;

            // The consumer gets the auth service's producer as a new trusted issuer, verified with
            // the auth service's token certificate and using its TokenIssuerUrl. Issuers are added
            // without removing earlier ones, and AuthenticationServiceVirtualPath reads only the
            // first.
            if (this.ConsumerService != null)
            {
                // set the token manager certificate
                this.ConsumerService.TrustedIssuers.DecipherId = id;

                // set the trusted issuer for this service
                this.ConsumerService.TrustedIssuers.Add(new TrustedIssuer(authenticationService.ProducerService.Id)
                {
                    VerifyId = authenticationService.ServiceTokenCertificate.Id,
                    Url = authenticationService.TokenIssuerUrl
                });
            }

            // set the service token id value
            var tokenServiceId = this.StoreResources.CommonData.FirstOrDefault(cd => cd.Name.Equals("TokenServiceId"));
            // Creates or updates the TokenServiceId entry so that it holds ServiceId;
            // AuthenticationServiceVirtualPath uses this value to find the consumer token manager
            // by Id.
            if (tokenServiceId == null)
            {
                this.StoreResources.CommonData.Add(new ObjectData("TokenServiceId") { Value = this.ServiceId });
            }
            else
            {
                tokenServiceId.Value = this.ServiceId;
            }

            // set the authentication endpoint to that of the authentication service
            var authEndpointUri = HostUtilities.JoinUrlFragments(hostbaseUrl.AbsoluteUri, authenticationService.VirtualPath);
            // The discovery authentication endpoint is the auth service path joined under the host
            // base URL, plus /endpoints/v1.
            var authTokenEndpointUri = HostUtilities.JoinUrlFragments(authEndpointUri, "/endpoints/v1");
            this.DiscoveryService.AuthenticationEndpoint = authTokenEndpointUri;

            // save the store service
            this.Save();

            // register the STS with the auth service
            authenticationService.Certificates.Add(this.ServiceTokenCertificate.Clone());
            // Any existing relying party with this ServiceId is removed before the new one is
            // added, so linking twice still leaves one entry, which encrypts tokens with this
            // store's certificate.
            authenticationService.ProducerService.RelyingParties.RemoveAll(rp => rp.Id.Equals(this.ServiceId));
            authenticationService.ProducerService.RelyingParties.Add(new RelyingParty(this.ServiceId)
            {
                EncipherId = this.ServiceTokenCertificate.Id,
            });
        }

        /// <summary>
        /// Removes the link between this store service and an authentication service.
        /// </summary>
        /// <param name="authenticationService">Authentication service.</param>
        void IAuthenticatedService.RemoveAuthenticationService(AuthenticationService authenticationService)
        {
            // remove the authentication service certificate
            var cert = authenticationService.Certificates.FirstOrDefault(cert1 => cert1.Id.Equals(this.ServiceTokenCertificate.Id));
            // Only the first certificate in the auth service whose Id matches this store's token
            // certificate is removed.
            if (cert != null)
            {
                authenticationService.Certificates.Remove(cert);
            }

            // remove this service as a relying party in the authentication service
            var tm = authenticationService.ProducerService;
            // With no producer service there are no relying parties to remove, and the step is
            // skipped.
            if (tm != null)
            {
                tm.RelyingParties.RemoveAll(rp => rp.Id.Equals(this.ServiceId));
            }
            // The auth service is saved before this store changes. Then every token manager in
            // this store loses all its trusted issuers, not only the consumer.
            authenticationService.Save();

            // remove the trusted issuers in token managers
            TokenManagers.ForEach(tm1 => tm1.TrustedIssuers.Clear());

            // save the store service
            this.Save();
        }

        /// <summary>
        /// Handles the map entry with the empty name: a section that implements
        /// IStoreSettingsSection adds its object to StoreSettings under the section's name, and any
        /// other section is ignored.
        /// </summary>
        private static void DynamicSettingsPopulator(object configObject, IConfigManagementSection section)
        {
            var storeService = (StoreService)configObject;

            if (section is IStoreSettingsSection)
            {
                storeService.StoreSettings.Add(section.SectionName, (IStoreSettingsObject)((IStoreSettingsSection)section).Get());
            }           
        }
        
        /// <summary>
        /// Writes back the StoreSettings entry stored under the same section name that
        /// DynamicSettingsPopulator used.
        /// </summary>
        private static void DynamicSettingsSaver(object configObject, IConfigManagementSection section)
        {
            var storeService = (StoreService)configObject;

            if (section is IStoreSettingsSection)
            {
                ((IStoreSettingsSection)section).Set(storeService.StoreSettings[section.SectionName]);
            }  
        }

        /// <summary>
        /// Runs once, before first use of the class. Each entry links a Web.config section name to
        /// a property getter; the entry under the empty name uses the two callbacks above instead
        /// of a property.
        /// </summary>
        static StoreService()
        {
            var map = new ConfigObjectManagerMap();

            map.Add(string.Empty, new ConfigObjectManagerMapItem(DynamicSettingsPopulator, DynamicSettingsSaver));
            map.Add("genericApplications", new PropertyConfigObjectManagerMapItem<StoreService, GotoApplications>(x => x.GotoApplications));
            map.Add("pnaProtocolResources", new PropertyConfigObjectManagerMapItem<StoreService, Pna>(x => x.PNA));
            map.Add("discovery", new PropertyConfigObjectManagerMapItem<StoreService, DiscoveryService>(x => x.DiscoveryService));
            map.Add("farmsets", new PropertyConfigObjectManagerMapItem<StoreService, FarmsConfiguration>(x => x.FarmsConfiguration));
            map.Add("resources", new PropertyConfigObjectManagerMapItem<StoreService, Resources>(x => x.Resources));
            map.Add("resourcesGateways", new PropertyConfigObjectManagerMapItem<StoreService, StoreGateways>(x => x.Gateways));
            map.Add("gatewayService", new PropertyConfigObjectManagerMapItem<StoreService, CloudGatewayService>(x => x.GatewayService));
            map.Add("optimalGatewayForFarmsCollection", new PropertyConfigObjectManagerMapItem<StoreService, OptimalGatewaysForFarms>(x => x.OptimalGatewaysForFarms));
            map.Add("resourcesCommon", new PropertyConfigObjectManagerMapItem<StoreService, UserFarmMappings>(x => x.UserFarmMappings));
            map.Add("resourcesService", new PropertyConfigObjectManagerMapItem<StoreService, Service>(x => x.Service));
            map.Add("authentication", new PropertyConfigObjectManagerMapItem<StoreService, Authentication>(x => x.Authentication));
            map.Add("dazzleSubscriptions", new PropertyConfigObjectManagerMapItem<StoreService, Subscription>(x => x.Subscription));
            map.Add("dazzleResources", new PropertyConfigObjectManagerMapItem<StoreService, StoreResources>(x => x.StoreResources));
            map.Add("nfuseWorkflowAdaptors", new PropertyConfigObjectManagerMapItem<StoreService, WorkflowAdaptors>(x => x.Workflow));
            map.Add("subscriptionsStoreClient", new PropertyConfigObjectManagerMapItem<StoreService, SubscriptionStoreClient>(x => x.SubscriptionStoreClient));
            map.Add("icaLaunchDefaults", new PropertyConfigObjectManagerMapItem<StoreService, IcaLaunchDefaults>(x => x.IcaLaunchDefaults));
            map.Add("icaFileSigning", new PropertyConfigObjectManagerMapItem<StoreService, IcaFileSigning>(x => x.IcaFileSigning));
            map.Add("sessionManager", new PropertyConfigObjectManagerMapItem<StoreService, SessionManagerSettings>(x => x.SessionManagerSettings));
            // The field is assigned only after every entry is added, so no instance ever sees a
            // partly built map.
            ManagerMap = map;
        }
    }
}
