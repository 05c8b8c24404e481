using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Collections.Generic;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the server (WebReceiver) settings for the application shortcuts services.
    /// </summary>
    public class AppShortcutsServer : IConfigObject
    {
        /// <summary>
        /// Fixed fragment appended to a URL to open the application shortcuts view; exposed
        /// read-only through AppShortcutsViewUrlSuffix.
        /// </summary>
        private const string AppShortcutViewUrlSuffix = "default.htm#/mode/view-appshortcuts";

        /// <summary>
        /// Whether to load an untrusted shortcut without asking the user first.
        /// If disabled (the default state), the user will be asked whether to load shortcuts from URLs that are not resolved to the Store's configuration defined URLs.
        /// </summary>
        /// <httpAlternate>GETsettings.json/applicationshortcuts</httpAlternate>
        public bool PromptForUntrustedShortcuts { get; set; }

        /// <summary>
        /// The configured list of URLs (including internal/external equivalents) used to match the hostname that a shortcut is coming from
        /// to determine whether the request should be considered trusted.
        /// </summary>
        /// <httpAlternate>GETsettings.json/applicationshortcuts/trustedurls</httpAlternate>
        public List<Uri> TrustedUrls { get; private set; }

        /// <summary>
        /// The configured list of gateway URLs.
        /// </summary>
        public List<Uri> GatewayUrls { get; private set; }

        /// <summary>
        /// Fixed suffix to apply to URLs to open the view Application Shortcuts part of the UI.
        /// </summary>
        public string AppShortcutsViewUrlSuffix { get { return AppShortcutViewUrlSuffix; } }
      
        /// <summary>
        /// Starts both URL lists empty so callers can add to them without a null check.
        /// </summary>
        public AppShortcutsServer()
        {
            this.TrustedUrls = new List<Uri>();
            this.GatewayUrls = new List<Uri>();
            

        }

        /// <summary>
        /// Copies the prompt flag and assigns the trusted and gateway URL lists to the new
        /// instance.
        /// </summary>
        public AppShortcutsServer Clone()
        {

            var clone= new AppShortcutsServer
            {
                PromptForUntrustedShortcuts = this.PromptForUntrustedShortcuts,
                TrustedUrls = this.TrustedUrls,
                GatewayUrls = this.GatewayUrls
            };

            return clone;
        }
    }
}
