/*
 * Defines the root configuration section, with required server and client settings, and converts
 * it to and from the WebReceiver model. Set pushes the model's server and client parts into the
 * two child elements and then runs CheckConfigurationConsistency, which enforces rules that span
 * elements. Get builds a new WebReceiver from both children. PostDeserialize serializes the
 * section once after loading, for the reason given in its comment.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.Web.DeliveryServicesProxy.Config.Client;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;

namespace Obrotro.Web.DeliveryServicesProxy.Config
{
    public class WebReceiverConfigSection:ConfigurationSection, IConfigManagementSection, IConfigManagement
    {
        const string ServerSettingsAttribute = "serverSettings";
        public const string ClientSettingsAttribute = "clientSettings";

        [ConfigurationProperty(ServerSettingsAttribute, IsRequired = true, IsKey = false)]
        public Server.ServerSettings ServerSettings
        {
            get { return (Server.ServerSettings) base[ServerSettingsAttribute]; }
            set { base[ServerSettingsAttribute] = value; }
        }

        [ConfigurationProperty(ClientSettingsAttribute, IsRequired = true, IsKey = false)]
        public Client.ClientSettings ClientSettings
        {
            get { return (Client.ClientSettings) base[ClientSettingsAttribute]; }
            set { base[ClientSettingsAttribute] = value; }
        }

        /// <summary>
        /// Mono writes a configuration element only after a save has prepared it: serializing the section once
        /// prepares every element, so that ClientSettings.Xml can write the client settings.
        /// </summary>
        protected override void PostDeserialize()
        {
            base.PostDeserialize();
            // The returned XML string is discarded; the call runs only for its preparing side
            // effect, with "webReceiver" as the element name and Full save mode.
            SerializeSection(null, "webReceiver", ConfigurationSaveMode.Full);
        }

        /// <summary>
        /// Throws ConfigurationErrorsException at the first rule that fails, so one call reports
        /// one problem; it returns normally only when every check passes.
        /// </summary>
        public void CheckConfigurationConsistency()
        {
            var viewsConfig = ClientSettings.UserInterface.UiViews;
            if (!viewsConfig.ShowAppsView && !viewsConfig.ShowDesktopsView)
            {
                throw new ConfigurationErrorsException("The attributes \"showAppsView\" and \"showDesktopsView\" of the uiViews element must not both have the value false.");
            }

            // Accepted default views are apps, desktops and auto in any casing, such as "Apps".
            // Auto needs no matching show flag, while apps and desktops each need theirs, as
            // checked below.
            if (!viewsConfig.DefaultView.Equals("apps", StringComparison.OrdinalIgnoreCase) &&
                !viewsConfig.DefaultView.Equals("desktops", StringComparison.OrdinalIgnoreCase) &&
                !viewsConfig.DefaultView.Equals("auto", StringComparison.OrdinalIgnoreCase))
            {
                throw new ConfigurationErrorsException("The attribute defaultView of the uiViews element must be \"apps\", \"desktops\" or \"auto\".");
            }
            if (viewsConfig.DefaultView.Equals("apps", StringComparison.OrdinalIgnoreCase) && !viewsConfig.ShowAppsView)
            {
                throw new ConfigurationErrorsException("The attribute defaultView is set to \"apps\" but \"showAppsView\" is set to false.");
            }
            if (viewsConfig.DefaultView.Equals("desktops", StringComparison.OrdinalIgnoreCase) && !viewsConfig.ShowDesktopsView)
            {
                throw new ConfigurationErrorsException("The attribute defaultView is set to \"desktops\" but \"showDesktopsView\" is set to false.");
            }

            var aShortCuts = ClientSettings.UserInterface.AppShortcuts;
            // The URL lists are checked only while client shortcuts are enabled, and one trusted
            // or one gateway URL is enough.
            if (aShortCuts.Enabled)
            {
                var trustedUrls = ServerSettings.AppShortcuts.TrustedUrls;
                var gatewayUrls = ServerSettings.AppShortcuts.GatewayUrls;
                if (trustedUrls.Urls.Count == 0 && gatewayUrls.Urls.Count == 0)
                {
                    throw new ConfigurationErrorsException("App shortcuts are enabled but no trusted URLs or gateway URLs are configured.");
                }
            }

            var bundles = ServerSettings.Bundles.ToList();
            // Every bundle needs at least one content item. More than one is allowed only when the
            // content type matches neither Keyword nor Category, ignoring case: an appname bundle
            // with three items passes, while a keyword bundle with two fails.
            foreach (var bundle in bundles)
            {
                if (bundle.Contents.Count == 0)
                {
                    throw new ConfigurationErrorsException("Featured application group content required");
                }
                if (bundle.Contents.Count > 1)
                {
                    if (bundle.ContentType.Equals(FeaturedAppContentType.Keyword.ToString(),StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ConfigurationErrorsException("Feature application group using Keyword must have a single content item.");
                    }
                    if (bundle.ContentType.Equals(FeaturedAppContentType.Category.ToString(),StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ConfigurationErrorsException("Feature application group using Category must have a single content item.");
                    }
                }
            }

            var resourceProxyFullMode = ClientSettings.StoreProxy.ResourcesProxy.ResourceDetails;
            // This comparison is case-sensitive, unlike the view checks, so "Full" is rejected.
            if (resourceProxyFullMode != "default" && resourceProxyFullMode != "full")
            {
                throw new ConfigurationErrorsException("The attribute \"resourceDetails\" of the resourcesProxy element must be either \"default\" or \"full\".");
            }
        }


        public string SectionName { get { return SectionInformation.Name; } }
        /// <summary>
        /// Throws ArgumentNullException for null and NullReferenceException when the object is not
        /// a WebReceiver.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var server = configurationObject as WebReceiver;
            if (server == null)
            {
                throw new System.NullReferenceException("WebReceiverService");
            }
            // Server settings are set before client settings, and the consistency check runs last
            // because its rules read both; when it throws, the new values are already in place.
            this.ServerSettings.Set(server.ServerSettings);
            this.ClientSettings.Set(server.ClientSettings);
            this.CheckConfigurationConsistency();
        }
        public IConfigObject Get()
        {
            // The children's results are cast to the model's ServerSettings and ClientSettings
            // types, which are written with full namespaces because the config classes share their
            // names.
            return new WebReceiver
                   {
                       ServerSettings = (Obrotro.StoreFront.Model.ReceiverForWeb.ServerSettings) this.ServerSettings.Get(), 
                       ClientSettings = (Obrotro.StoreFront.Model.ReceiverForWeb.ClientSettings) this.ClientSettings.Get(), 
                   };
        }
    }
}
