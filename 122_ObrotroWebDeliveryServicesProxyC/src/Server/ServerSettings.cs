/*
 * Gathers the server-side configuration sections under one element and converts them to and from
 * the ServerSettings model. The sections are authentication, communication, discovery, resources,
 * app shortcuts, bundles, transport security and CSRF protection. Set passes model sections to the
 * matching child elements' own Set methods. Get asks those children for their models and assembles
 * a new ServerSettings. The class also carries plain properties for endpoint and service objects,
 * a service record string and a flag; these exist only on the instance and are not read from or
 * written to the configuration file.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class ServerSettings : ConfigurationElement, IConfigManagement
    {
        private const string AuthenticationElement = "authentication";
        private const string CommunicationElement = "communication";
        private const string DiscoveryServiceElement = "discoveryService";
        private const string ResourcesServiceElement = "resourcesService";
        private const string AppShortcutsElement = "appShortcuts";
        private const string StrictTransportSecurityElement = "strictTransportSecurity";
        private const string BundlesElement = "bundles";
        private const string CsrfProtectionElement = "csrfProtection";

        /// <summary>
        /// Every child section is declared required, so loading fails if any of these elements is
        /// missing from the configuration.
        /// </summary>
        [ConfigurationProperty(AuthenticationElement, IsRequired = true, IsKey = false)]
        public Authentication Authentication
        {
            get { return (Authentication) this[AuthenticationElement]; }
            set { this[AuthenticationElement] = value; }
        }
        [ConfigurationProperty(CommunicationElement, IsRequired = true, IsKey = false)]
        public Communication Communication
        {
            get { return (Communication)this[CommunicationElement]; }
            set { this[CommunicationElement] = value; }
        }
        [ConfigurationProperty(DiscoveryServiceElement, IsRequired = true, IsKey = false)]
        public DiscoveryService DiscoveryService
        {
            get { return (DiscoveryService)this[DiscoveryServiceElement]; }
            set { this[DiscoveryServiceElement] = value; }
        }
        [ConfigurationProperty(ResourcesServiceElement, IsRequired = true, IsKey = false)]
        public ResourcesService ResourcesService
        {
            get { return (ResourcesService)this[ResourcesServiceElement]; }
            set { this[ResourcesServiceElement] = value; }
        }
        [ConfigurationProperty(AppShortcutsElement, IsRequired = true, IsKey = false)]
        public AppShortcuts AppShortcuts
        {
            get { return (AppShortcuts)this[AppShortcutsElement]; }
            set { this[AppShortcutsElement] = value; }
        }
        [ConfigurationProperty(BundlesElement, IsRequired = true, IsKey = false)]
        public BundleElementCollection Bundles
        {
            get { return (BundleElementCollection) this[BundlesElement]; }
            set { this[BundlesElement] = value; }
        }
        [ConfigurationProperty(StrictTransportSecurityElement, IsRequired = true, IsKey = false)]
        public StrictTransportSecurity StrictTransportSecurity
        {
            get { return (StrictTransportSecurity) this[StrictTransportSecurityElement]; }
            set { this[StrictTransportSecurityElement] = value; }
        }
        [ConfigurationProperty(CsrfProtectionElement, IsRequired = true, IsKey = false)]
        public CsrfProtection CsrfProtection
        {
            get { return (CsrfProtection) this[CsrfProtectionElement]; }
            set { this[CsrfProtectionElement] = value; }
        }

        /// <summary>
        /// These auto-properties have no ConfigurationProperty attribute, so the configuration
        /// system neither loads nor saves them. They start as null or false and keep those values
        /// until assigned.
        /// </summary>
        public Config.Server.EndpointsService AuthEndpointsService { get; set; }
        public Config.Server.ServiceEndpoint TokenService { get; set; }
        public Config.Server.ServiceEndpoint TokenValidationService { get; set; }
        public Config.Server.EndpointsService StoreEndpointsService { get; set; }
        public Config.Server.SessionsService SessionsService { get; set; }
        public Config.Server.DataStoreService DataStoreService { get; set; }
        public string ServiceRecord { get; set; }
        public bool EndpointsInitialized { get; set; }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null) throw new ArgumentNullException("configurationObject");
            var serverSettings = configurationObject as Obrotro.StoreFront.Model.ReceiverForWeb.ServerSettings;
            if (serverSettings == null) throw new NullReferenceException("ServerSettings");
            // The child elements are updated one at a time in this order. If one throws, the
            // sections already updated keep their new values and the later ones stay as they were.
            this.Authentication.Set(serverSettings.Authentication);
            this.StrictTransportSecurity.Set(serverSettings.StrictTransportSecurity);
            this.Communication.Set(serverSettings.Communication);
            this.ResourcesService.Set(serverSettings.ResourcesService);
            this.DiscoveryService.Set(serverSettings.DiscoveryService);
            // The model calls this section ApplicationShortcuts, while the element calls it
            // AppShortcuts.
            this.AppShortcuts.Set(serverSettings.ApplicationShortcuts);
            // Bundles on the element corresponds to FeaturedAppGroups on the model.
            this.Bundles.Set(serverSettings.FeaturedAppGroups);
        }

        /// <summary>
        /// Builds a fresh model from the current element state on every call; nothing is cached.
        /// </summary>
        public IConfigObject Get()
        {
            // Each child's Get returns IConfigObject, so its result is cast to the model type
            // expected here. A child that returns a different type makes the cast throw
            // InvalidCastException.
            Obrotro.StoreFront.Model.ReceiverForWeb.ServerSettings serverSettings = new Obrotro.StoreFront.Model.ReceiverForWeb.ServerSettings()
                {
                    Authentication = (AuthenticationMethods)this.Authentication.Get(),
                    StrictTransportSecurity = (Obrotro.StoreFront.Model.ReceiverForWeb.StrictTransportSecurity)this.StrictTransportSecurity.Get(),
                    Communication = (Obrotro.StoreFront.Model.ReceiverForWeb.Communication)this.Communication.Get(),
                    ResourcesService = (Obrotro.StoreFront.Model.ReceiverForWeb.ResourcesService)this.ResourcesService.Get(), 
                    DiscoveryService = (Obrotro.StoreFront.Model.ReceiverForWeb.DiscoveryService)this.DiscoveryService.Get(),
                    ApplicationShortcuts = (AppShortcutsServer)this.AppShortcuts.Get(),
                    FeaturedAppGroups = (FeaturedAppGroups)this.Bundles.Get()
                };
            return serverSettings;
        }
    }
}
