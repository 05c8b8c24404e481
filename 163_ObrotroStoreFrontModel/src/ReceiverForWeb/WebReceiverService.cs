using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Xml;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.ExceptionService;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Model.WebServices;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Manager;
using Obrotro.StoreFrontConfiguration.Model;
// ReSharper disable CheckNamespace

namespace Obrotro.StoreFront.Model.ReceiverForWeb
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Identifies a StoreFront Web Receiver Service instance.
    /// </summary>
    [Description("A .NET class representing the configuration of a StoreFront Web Receiver service")]
    public class WebReceiverService : StoreFrontWebService, IAuthenticatedService
    {
        /// <summary>
        /// the token producer name
        /// </summary>
        private const string WebReceiverProducerName = "Receiver for Web Token Producer";

        /// <summary>
        /// the token validator name
        /// </summary>
        private const string WebReceiverConsumerName = "Receiver for Web Token Consumer";

        /// <summary>
        /// The unified experience default page
        /// </summary>
        private const string UnifiedReceiverDefaultPage = "receiver.html";

        /// <summary>
        /// the Redis state provider name used in web.config
        /// </summary>
        private const string RedisSessionStateProviderName = "RedisProvider";

        #region IConfigBasedFeature methods

      
        /// <summary>
        /// web receiver settings. keyed by the element name
        /// </summary>
        public WebReceiverSettings WebReceiverSettings { get; set; }

        #endregion

        #region ctor
        /// <summary>
        /// Initialize replaces FeatureData with an empty dictionary, so featureData is assigned
        /// again only after population. With populate false nothing is read from configuration and
        /// FeatureData stays empty.
        /// </summary>
        public WebReceiverService(long siteId, string virtualPath, string friendlyName, Configuration configuration, Guid tenantId, Guid featureInstanceId, Dictionary<string, string> featureData, bool populate = true, bool defaultIisWebsite = false)
            : base(siteId, virtualPath, friendlyName, configuration, tenantId, featureInstanceId, featureData, populate)
        {
            DefaultIISSite = defaultIisWebsite;
            Initialize();
            if (populate)
            {
                // Runs after Initialize, so the mapped sections fill fresh objects.
                // DynamicSettingsPopulator adds to WebReceiverSettings and would otherwise add to
                // entries left from an earlier read.
                new ConfigObjectManager(ManagerMap).PopulateObjects(configuration, this);

                //get properties from the system web settings
                LoadSystemWebSettings();

                FeatureData = featureData;
            }
        }

        /// <summary>
        /// Reads no configuration; the service starts with empty WebReceiver, FeatureData and
        /// WebReceiverSettings.
        /// </summary>
        protected WebReceiverService(long siteId, string virtualPath, string friendlyName, Guid tenantId)
            : base(siteId, virtualPath, friendlyName, tenantId)
        {
            Initialize();
        }

        #region Private

        /// <summary>
        /// Creates new instances rather than clearing the old ones, so objects handed out before a
        /// reload keep their old values.
        /// </summary>
        private void Initialize()
        {
            WebReceiver = new WebReceiver();
            FeatureData = new Dictionary<string, string>();
            WebReceiverSettings = new WebReceiverSettings();
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the web receiver configuration data
        /// </summary>
        /// <value>
        /// The web receiver.
        /// </value>
        public WebReceiver WebReceiver { get; set; }

        /// <summary>
        /// true if this site has been install in the default IIS Site.
        /// </summary>
        public bool DefaultIISSite { get; internal set; }

        /// <summary>
        /// Gets the service identifier.
        /// </summary>
        /// <value>
        /// The service identifier.
        /// </value>
        public string ServiceId
        {
            // Never null. A site with no consumer token manager reports the empty GUID text, so
            // callers must test for that value rather than for null.
            get
            {
                // if there's no consumer service then this site is incomplete
                if (ConsumerService == null)
                {
                    return Guid.Empty.ToString();
                }
                return ConsumerService.Id;
            }
        }
        /// <summary>
        /// retrieves the producer service for the Web Receiver
        /// </summary>
        /// <value>
        /// The producer service.
        /// </value>
        public TokenManager ProducerService
        {
            get
            {
                // The match is on the exact, case-sensitive display name, and the first match
                // wins. Callers below use the result without a null check, so the token manager
                // must exist under this name.
                var producer = TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(WebReceiverProducerName));
                return producer;
            }
        }

        /// <summary>
        /// retrieves the consumer service for the Web Receiver
        /// </summary>
        /// <value>
        /// The consumer service.
        /// </value>
        public TokenManager ConsumerService
        {
            get
            {
                var consumer = TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(WebReceiverConsumerName));
                return consumer;
            }
        }

        /// <summary>
        /// Gets the service token certificate.
        /// </summary>
        /// <value>
        /// The service token certificate.
        /// </value>
        public Certificate ServiceTokenCertificate
        {
            get
            {
                // Null when no certificate's Id equals the producer's signing id.
                return Certificates.FirstOrDefault( cert => cert.Id.Equals( ProducerService.RelyingParties.SigningId));
            }
        }
        /// <summary>
        /// Gets the authentication service virtual path.
        /// </summary>
        /// <value>
        /// The authentication service virtual path.
        /// </value>
        public string AuthenticationServiceVirtualPath
        {
            get
            {
                // Only the first trusted issuer is used. SetAuthenticationService clears the
                // consumer's issuers before adding one, so normally there is only one.
                if ( ConsumerService != null  && ConsumerService.TrustedIssuers.Any())
                {
                    // parse out the virtual path from the trusted issuer url. this must be the path
                    // we send to the agent on get settings.
                    // http(s)://server:123/virtualpath/auth/v1
                    var uri = new Uri(ConsumerService.TrustedIssuers.First().Url);
                    var index = uri.AbsolutePath.IndexOf("/auth/v1/token", StringComparison.OrdinalIgnoreCase);
                    if (index == -1) return null;
                    var virtualPath = uri.AbsolutePath.Substring(0, index);
                    return virtualPath;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the store service virtual path.
        /// </summary>
        /// <value>
        /// The store service virtual path.
        /// </value>
        public string StoreServiceVirtualPath
        {
            get
            {
                // Takes the path before the last "/discovery". For example, "/Store/discovery"
                // gives "/Store", and "/discovery" alone gives an empty string rather than null.
                if ( WebReceiver.ServerSettings.DiscoveryService.Url == null) return null;
                var path = WebReceiver.ServerSettings.DiscoveryService.Url.AbsolutePath;
                var index = path.LastIndexOf("/discovery", StringComparison.OrdinalIgnoreCase);
                if (index != -1)
                {
                    return path.Substring(0, index);
                }
                return null;
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Initialize runs first so the reload starts from empty objects. The raw-XML settings are
        /// loaded last, because ManagerMap does not cover them.
        /// </summary>
        public override void Reload()
        {
            Initialize();
            base.Reload();
            LoadSystemWebSettings();
        }

        /// <summary>
        /// GetCloneableModel builds the instance with populate false and defaultIisWebsite false.
        /// Each property of this class is therefore deep-cloned or copied here, otherwise the clone
        /// would keep those defaults.
        /// </summary>
        public override IConfigBasedFeature Clone()
        {
            var serviceClone = base.Clone() as WebReceiverService;
            if (serviceClone == null)
            {
                throw new NullReferenceException("WebReceiverService");
            }
            serviceClone.Routing = Routing.Clone();
            serviceClone.WebReceiver = WebReceiver.Clone();
            serviceClone.DefaultIISSite = DefaultIISSite;
            serviceClone.WebReceiverSettings = WebReceiverSettings.Clone();
            return serviceClone;
        }
        #endregion

        /// <summary>
        /// Set the analytics plug in file to the supplied value
        /// </summary>
        /// <param name="fName"></param>
        public void SetAnalyticsPlugInFile(string fName)
        {
            // Matching on "analytics" is case-sensitive, and every matching plugin gets the same
            // source. For example, "stats.js" becomes "custom\stats.js".
            var plugin = (from t in WebReceiver.ClientSettings.Plugins where t.Name.Equals("analytics") select t).ToList();
            foreach (var p in plugin)
            {
                // note the path "custom\\" is static and does not have to common across services.
                p.Source = $@"custom\{fName}";
            }
            // Runs even when no plugin matched, and writes every setting of the service, not only
            // the plugin source.
            SetConfiguration();
        }

        #region Protected and Private Methods

        /// <summary>
        /// Gets the cloneable model.
        /// </summary>
        /// <returns>a Model Server configuration object</returns>
        protected override ConfigBasedFeature GetCloneableModel()
        {
            // populate false skips reading configuration; Clone fills the fields afterwards.
            return new WebReceiverService(SiteId, VirtualPath, FriendlyName, Configuration, TenantId, FeatureInstanceId, FeatureData, false);
        }

        #region IAuthenticatedService

        /// <summary>
        /// Sets the authentication service.
        /// </summary>
        /// <param name="authenticationService">The authentication service.</param>
        /// <param name="hostbaseUrl">The hostbase URL.</param>
        void IAuthenticatedService.SetAuthenticationService(AuthenticationService authenticationService, Uri hostbaseUrl)
        {
            // remove existing bindings
            ProducerService.RelyingParties.Clear();

            // add the auth cert to the webreciever project
            System.Diagnostics.Trace.WriteLine("Adding Authentication certificate to Web Receiver site.");
            // A clone is added so the two services never share one Certificate instance.
            Certificates.Add(authenticationService.ServiceTokenCertificate.Clone());

            // setup the relying party
            ProducerService.RelyingParties.Add(new RelyingParty(authenticationService.ProducerService.Id)
            {
                DefaultLifetime = TimeSpan.FromHours(1),
                MaxLifetime = TimeSpan.FromHours(20),
                EncipherId = authenticationService.ProducerService.RelyingParties.SigningId
            });
            // Saves this site with its new relying party and certificate. The changes made below,
            // to both services, are not written by this save.
            Save();

            System.Diagnostics.Trace.WriteLine("Adding Trusted Issuer certificate to Authentication service.");
            // add a trusted certificate, removing the old one if still there.
            authenticationService.Certificates.Add(ServiceTokenCertificate.Clone());
            // Removes the issuer entry left from an earlier binding, so rebinding leaves one entry
            // for this site's producer.
            var oldToken = authenticationService.ProducerService.TrustedIssuers.FirstOrDefault(ti => ti.Id.Equals(ProducerService.Id));
            if (oldToken != null)
            {
                authenticationService.ProducerService.TrustedIssuers.Remove(oldToken);
            }

            // bind the web receiver to the auth server producer as a trusted issuer
            authenticationService.ProducerService.TrustedIssuers.Add(new TrustedIssuer(ProducerService.Id) { VerifyId = ServiceTokenCertificate.Id });

            // bind the auth server producer to the consumer as a trusted issuer
            ConsumerService.TrustedIssuers.Clear();
            // The consumer now trusts only the authentication producer, because the list was just
            // cleared. AuthenticationServiceVirtualPath reads this issuer's Url.
            ConsumerService.TrustedIssuers.Add(new TrustedIssuer(authenticationService.ProducerService.Id) { Url = authenticationService.TokenIssuerUrl, VerifyId = authenticationService.ServiceTokenCertificate.Id });

            // add the allowed audiences
            ConsumerService.AllowedAudiences.Add(new Audience(HostUtilities.CreateAudienceName(hostbaseUrl)) { AudienceUri = hostbaseUrl });

            // add the relying party for the consumer
            authenticationService.ProducerService.RelyingParties.Add(new RelyingParty(ServiceId) { EncipherId = ServiceTokenCertificate.Id });
        }

        /// <summary>
        /// Removes the authentication service.
        /// </summary>
        /// <param name="authenticationService">The authentication service.</param>
        void IAuthenticatedService.RemoveAuthenticationService(AuthenticationService authenticationService)
        {
            // remove existing bindings
            ProducerService.RelyingParties.Clear();
            // Every binding must be removed on both sides. Otherwise one service keeps trusting or
            // encrypting for a peer that no longer trusts it.
            Certificates.RemoveAll( cert => cert.Id.Equals( authenticationService.ServiceTokenCertificate.Id));
            ProducerService.RelyingParties.RemoveAll( rp => rp.Id.Equals( authenticationService.ProducerService.Id));

            // remove existing bindings from auth service
            authenticationService.Certificates.RemoveAll(cert => cert.Id.Equals(ServiceTokenCertificate.Id));
            authenticationService.ProducerService.TrustedIssuers.RemoveAll( ti => ti.Id.Equals( ProducerService.Id));
            // With no trusted issuers left, AuthenticationServiceVirtualPath returns null.
            ConsumerService.TrustedIssuers.Clear();
            authenticationService.ProducerService.RelyingParties.RemoveAll(rp => rp.Id.Equals(ServiceId));

            // Both services are saved, this site first.
            Save();
            authenticationService.Save();
        }
        #endregion


        #region Configuration File Read/Write

        /// <summary>
        /// Gets the system configuration from the file system
        /// </summary>
        protected override void GetConfiguration()
        {
            // Initialize runs first, so a re-read replaces values instead of adding to them.
            // Default page and session state are not re-read here.
            Initialize();
            new ConfigObjectManager(ManagerMap).PopulateObjects(Configuration, this);

            //get the base properties
            base.GetConfiguration();
        }

        /// <summary>
        /// sets the configuration to the configuration file.
        /// This sets the base properties for the service.
        /// </summary>
        protected override void SetConfiguration()
        {
            // The raw-XML edits change only the in-memory sections, so they must come before
            // base.SetConfiguration.
            SaveSystemWebSettings();
            new ConfigObjectManager(ManagerMap).SaveObjects(Configuration, this);
            base.SetConfiguration();
        }

        #region receiver experience

        /// <summary>
        /// Populates the unified experience.
        /// </summary>
        private void PopulateReceiverExperience()
        {
            // Only the value of the first default document is checked. A missing attribute throws
            // even for the classic experience, so it must always exist.
            var section = Configuration.GetSection("system.webServer");
            var xmlSection = new XmlDocument();
            xmlSection.LoadXml(section.SectionInformation.GetRawXml());
            var node = xmlSection.SelectSingleNode("/system.webServer/defaultDocument/files/*[1]/@value");
            if (node == null)
            {
                throw new NullReferenceException("defaultDocument");
            }
            // if we are not the unifed experience, there won't be a default document set.
            // the default document when installing RFW in unified mode, is the custom experience, so
            // when they are configured to be the same, Unified mode is turned on.
            WebReceiver.ClassicReceiverExperience = !node.Value.Equals(UnifiedReceiverDefaultPage, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// saves the unifed experience. Does not save to disk.
        /// </summary>
        private void SaveReceiverExperience()
        {
            // Needs the same first default-document attribute as PopulateReceiverExperience and
            // throws without it.
            var section = Configuration.GetSection("system.webServer");
            var rawXml = section.SectionInformation.GetRawXml();


            var xmlSection = new XmlDocument();
            xmlSection.LoadXml(rawXml);
            var node = xmlSection.SelectSingleNode("/system.webServer/defaultDocument/files/*[1]/@value");
            if (node == null)
            {
                throw new NullReferenceException("defaultDocument");
            }
            if (WebReceiver.ClassicReceiverExperience)
            {
                node.Value = null;
            }
            else
            {
                node.Value = UnifiedReceiverDefaultPage;
            }             
            // Writes the changed XML back into the section only; nothing is saved to disk.
            section.SectionInformation.SetRawXml(xmlSection.InnerXml);

        }



        #endregion

        #region session state management
        private void PopulateSessionState()
        {
            // The timeout attribute is required. A value that does not parse as an integer becomes
            // 0: "20" gives 20 and "abc" gives 0.
            var sessionStateSection = Configuration.GetSection("system.web/sessionState");
            var xmlSection = new XmlDocument();
            xmlSection.LoadXml(sessionStateSection.SectionInformation.GetRawXml());
            var node = xmlSection.SelectSingleNode("/sessionState/@timeout");
            if (node == null)
            {
                throw new NullReferenceException("sessionState/[timeout]");
            }
            var sTimeout = node.Value;
            int timeout;
            int.TryParse(sTimeout, out timeout);
            WebReceiver.SessionStateTimeout = timeout;
            node = xmlSection.SelectSingleNode("/sessionState/@mode");
            // Only mode "Custom", compared case-insensitively, is read as Redis. Then the provider
            // named by customProvider must exist and have a non-empty connectionString. Any other
            // mode, or no mode, clears the connection string.
            if (node != null
                && "Custom".Equals(node.Value, StringComparison.OrdinalIgnoreCase))
            {
                node = xmlSection.SelectSingleNode("/sessionState/@customProvider");
                if (node == null)
                {
                    throw new NullReferenceException("sessionState/@customProvider");
                }
                // Any custom provider is treated as the Redis one; its connectionString becomes
                // the Redis connection string.
                var customProvider = node.Value;
                var xpath = string.Format("/sessionState/providers/add[@name='{0}']", customProvider);
                node = xmlSection.SelectSingleNode(xpath);
                if (node == null)
                {
                    throw new NullReferenceException(xpath);
                }
                var connectionString = node.Attributes["connectionString"];
                if (connectionString == null || string.IsNullOrEmpty(connectionString.Value))
                {
                    throw new NullReferenceException( "Redis connection string");
                }
                WebReceiver.SessionStateRedisConnectionString = connectionString.Value;
            }
            else
            {
                WebReceiver.SessionStateRedisConnectionString = null;
            }
        }

        /// <summary>
        /// The Redis settings are saved whenever the connection string is non-empty. Otherwise mode
        /// and customProvider are removed.
        /// </summary>
        private void SaveSessionState()
        {
            var sessionStateSection = Configuration.GetSection("system.web/sessionState");
            var xmlSection = new XmlDocument();
            xmlSection.LoadXml(sessionStateSection.SectionInformation.GetRawXml());

            // get the timeout node, for "onDemand" or "InProc" options. this option is required.
            var node = xmlSection.SelectSingleNode("/sessionState/@timeout");

            if (node == null)
            {
                throw new NullReferenceException("sessionState/[timeout]");
            }
            // A timeout that failed to parse on load is written back as "0".
            node.Value = WebReceiver.SessionStateTimeout.ToString();

            // select the parent element
            var sessionStateNode = xmlSection.SelectSingleNode("/sessionState");

            if (sessionStateNode == null || sessionStateNode.Attributes == null)
            {
                throw new NullReferenceException("sessionState attributes");
            }

            // add the custom Redis session state options, if in use.
            if (!string.IsNullOrEmpty(WebReceiver.SessionStateRedisConnectionString))
            {

                // existing mode attribute
                var modeAttribute = sessionStateNode.Attributes["mode"];
                if (modeAttribute == null)
                {
                    // create a new mode attribute
                    modeAttribute = xmlSection.CreateAttribute("mode");
                    sessionStateNode.Attributes.Append(modeAttribute);
                }
                modeAttribute.Value = "Custom";

                // existing customProvider attribute
                var customProviderAttribute = sessionStateNode.Attributes["customProvider"];
                if (customProviderAttribute == null)
                {
                    // create a new customProvider attribute
                    customProviderAttribute = xmlSection.CreateAttribute("customProvider");
                    sessionStateNode.Attributes.Append(customProviderAttribute);
                }
                // Always named RedisProvider, so loading a differently named custom provider and
                // saving renames it.
                customProviderAttribute.Value = RedisSessionStateProviderName;

                // throw everything else away...
                sessionStateNode.InnerXml = "";

                // add the providers xml element
                var addElement = xmlSection.CreateElement("add");

                // populate the add element
                var providerName = xmlSection.CreateAttribute("name");
                providerName.Value = RedisSessionStateProviderName;
                var typeName = xmlSection.CreateAttribute("type");
                typeName.Value = @"Microsoft.Web.Redis.RedisSessionStateProvider";
                var applicationName = xmlSection.CreateAttribute("applicationName");
                applicationName.Value = "rfweb";
                var connectionName = xmlSection.CreateAttribute("connectionString");
                connectionName.Value = WebReceiver.SessionStateRedisConnectionString;
                addElement.Attributes.Append(providerName);
                addElement.Attributes.Append(typeName);
                addElement.Attributes.Append(applicationName);
                addElement.Attributes.Append(connectionName);

                // add the "add" element to the providers element
                var providersElenemt = xmlSection.CreateElement("providers");
                providersElenemt.AppendChild(addElement);

                // add the providers element to the /sessionState/ element
                sessionStateNode.AppendChild(providersElenemt);
            }
            else // normal session state
            {
                // remove custom provider attributes and throw all other elements away.
                var sessionStateAttributes = sessionStateNode.Attributes;
                sessionStateAttributes.Remove(sessionStateAttributes["mode"]);
                sessionStateAttributes.Remove(sessionStateAttributes["customProvider"]);
                // Clearing InnerXml drops any providers element as well.
                sessionStateNode.InnerXml = "";
            }
            sessionStateSection.SectionInformation.SetRawXml(xmlSection.InnerXml);

        }

        #endregion


        private void LoadSystemWebSettings()
        {
            PopulateReceiverExperience();
            PopulateSessionState();

        }

        private void SaveSystemWebSettings()
        {
            SaveReceiverExperience();
            SaveSessionState();

        }

        /// <summary>
        /// Static and shared by all instances; built once in the static constructor.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;

        /// <summary>
        /// dynamic configuration management functions for the settings dictionary
        /// </summary>
        private static void DynamicSettingsPopulator(object configObject, IConfigManagementSection section)
        {
            // Only sections implementing IWebReceiverSettingsSection are stored, keyed by section
            // name; other sections are ignored.
            var service = (WebReceiverService)configObject;
            // populate the dynamic settings dictionary
            if( section is IWebReceiverSettingsSection )
                service.WebReceiverSettings.Add(section.SectionName, (IWebReceiverSettingsObject)((IConfigManagement)section).Get());
        }


        private static void DynamicSettingsSaver(object configObject, IConfigManagementSection section)
        {
            // Looks up WebReceiverSettings by section name, so each settings section needs an
            // entry under that name before saving.
            var service = (WebReceiverService)configObject;
            if (section is IWebReceiverSettingsSection)
                ((IConfigManagement)section).Set( service.WebReceiverSettings[section.SectionName]);
        }
        /// <summary>
        /// Initializes the <see cref="WebReceiverService"/> class.
        /// </summary>
        static WebReceiverService()
        {
            // The "webReceiver" section populates and saves the WebReceiver property. The other
            // entry handles the dynamic settings sections.
            ManagerMap = new ConfigObjectManagerMap
            {
                    // setup the dynamic settings population
                {
                    string.Empty, 
                    new ConfigObjectManagerMapItem(DynamicSettingsPopulator, DynamicSettingsSaver)
                },
                   // setup the property populators
                {
                    "webReceiver",
                    new PropertyConfigObjectManagerMapItem<WebReceiverService, WebReceiver>(x => x.WebReceiver)
                },

            };
        }


        #endregion

        #endregion
    }

    /// <summary>
    /// Information about the binary file that the client uses to launch the Obrotro Virtual Delivery Agent
    /// </summary>
    public class Win32 : FormattedConfigObject
    {
        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path{ get; set; }

        #region Methods
        /// <summary>
        /// Deep Clone Win32 object
        /// </summary>
        public Win32 Clone()
        {
            return new Win32
            {
                Path = Path,
            };           
        }
        #endregion

    }


    /// <summary>
    /// Settings of the Workspace control feature.
    /// </summary>
    public class WorkspaceControl : FormattedConfigObject
    {
        /// <summary>
        /// Gets or sets whether the Workspace control is enabled on the site.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or the user must reconnect to a disconnected session when logging on.
        /// </summary>
        public bool AutoReconnectAtLogon { get; set; }

        /// <summary>
        /// Gets or sets the action to take when the user logs off.
        /// </summary>
        public LogoffAction LogoffAction { get; set; }

        /// <summary>
        /// Gets or sets whether to show the Reconnect button in the user interface, when a session is disconnected.
        /// </summary>
        public bool ShowReconnectButton { get; set; }

        /// <summary>
        /// Gets or whether to show the Disconnect button in the user interface, when a session is active.
        /// </summary>
        public bool ShowDisconnectButton { get; set; }

        #region Methods
        /// <summary>
        /// Return the deep clone
        /// </summary>
        /// <returns>returns a deep clone of the Workspace Control object</returns>
        public WorkspaceControl Clone()
        {
            // Every property is a bool or LogoffAction, so copying the values gives an independent
            // object.
            var clonedObject = new WorkspaceControl
            {
                AutoReconnectAtLogon = AutoReconnectAtLogon,
                Enabled = Enabled,
                LogoffAction = LogoffAction,
                ShowDisconnectButton = ShowDisconnectButton,
                ShowReconnectButton = ShowReconnectButton
            };
            return clonedObject;
        }

        #endregion
    }
}
