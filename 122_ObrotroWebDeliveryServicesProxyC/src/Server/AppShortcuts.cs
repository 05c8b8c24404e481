/*
 * Maps the app-shortcut settings between the config file's attributes and the AppShortcutsServer
 * model object. Set replaces both URL lists and the prompt flag from a model object. Get builds a
 * new model object from the stored strings, turning each one back into a Uri.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class AppShortcuts : ConfigurationElement, IConfigManagement
    {
        private const string PromptForUntrustedShortcutsAttribute = "promptForUntrustedShortcuts";
        private const string TrustedUrlsElement = "trustedUrls";
        private const string GatewayUrlsElement = "gatewayUrls";


        [ConfigurationProperty(PromptForUntrustedShortcutsAttribute, IsRequired = true, IsKey = false)]
        public bool PromptForUntrustedShortcuts
        {
            get { return (bool)this[PromptForUntrustedShortcutsAttribute]; }
            set { this[PromptForUntrustedShortcutsAttribute] = value; }
        }

        [ConfigurationProperty(TrustedUrlsElement, IsRequired = true, IsKey = false)]
        public UrlsElement TrustedUrls
        {
            get { return (this[TrustedUrlsElement] as UrlsElement); }
            set { this[TrustedUrlsElement] = value; }
        }

        [ConfigurationProperty(GatewayUrlsElement, IsRequired = true, IsKey = false)]
        public UrlsElement GatewayUrls
        {
            get { return (this[GatewayUrlsElement] as UrlsElement); }
            set { this[GatewayUrlsElement] = value; }
        }

        /// <summary>
        /// Throws ArgumentNullException for null and NullReferenceException when the object is not
        /// an AppShortcutsServer, before anything is changed, so a wrong argument leaves the
        /// element as it was.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var appShortcuts = configurationObject as AppShortcutsServer;
            if (appShortcuts == null)
            {
                throw new System.NullReferenceException("AppShortcutsServer");
            }
            // Both lists are emptied first so that Set replaces the stored URLs instead of
            // appending to them.
            this.TrustedUrls.Urls.Clear();
            this.GatewayUrls.Urls.Clear();
            appShortcuts.GatewayUrls.ForEach(gw =>
            {
                this.GatewayUrls.Urls.Add(new UrlElement
                {
                    Url = gw.AbsoluteUri
                });
            });
            // Trusted URLs keep OriginalString, the text exactly as the Uri was created, so they
            // are not normalized the way the gateway URLs are.
            appShortcuts.TrustedUrls.ForEach(tUrl =>
            {
                this.TrustedUrls.Urls.Add(new UrlElement
                {
                    Url = tUrl.OriginalString
                });
            });
            this.PromptForUntrustedShortcuts = appShortcuts.PromptForUntrustedShortcuts;
        }
        public IConfigObject Get()
        {
            var appShortcutserver = new AppShortcutsServer
                                        {
                                            PromptForUntrustedShortcuts = this.PromptForUntrustedShortcuts
                                        };
            // Each stored string is parsed with new Uri, which throws UriFormatException for a
            // string that is not an absolute URI.
            appShortcutserver.GatewayUrls.AddRange(this.GatewayUrls.Urls.Entries().Select(ent => new Uri(ent.Url)).ToList());
            appShortcutserver.TrustedUrls.AddRange(this.TrustedUrls.Urls.Entries().Select(ent => new Uri(ent.Url)).ToList());
            return appShortcutserver;
        }
    }
}
