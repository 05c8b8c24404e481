/*
 * Declares the operations on web receiver sites: reading and saving a site's WebReceiverService,
 * building summaries, creating and removing sites, and changing per-site settings such as app
 * shortcuts, HTML5, authentication, session timeouts, bundles, styles and client interface
 * options. Most members take an IISSiteDetails to choose the site they act on. UpdateStoreUrl and
 * UpdateAppShortcutsGatewayUrls take a WebReceiverSiteSummary instead.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

using Obrotro.StoreFront.Model.ReceiverForWeb;
namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell
{
    public interface IWebReceiversBL
    {
		/// <summary>
		/// Read and save form a pair: a caller can load the service object for one IIS site, change
		/// it and pass it back to SaveWebReceiverObject.
		/// </summary>
		WebReceiverService GetWebReceiverObject(IISSiteDetails site);
		void SaveWebReceiverObject(WebReceiverService webReceiverService);


        #region Getter Methods

		//by default all web recivers, else only one
		List<WebReceiverSiteSummary> GetSummary();

		WebReceiverSiteSummary GetSummary(IISSiteDetails iisSiteDetails);

        #endregion

        #region Add/Remove

        void CreateSite(CreateSiteInfo createSiteInfo);
        void UpdateStoreUrl(WebReceiverSiteSummary receiverSummary, String storeUrl);

        void RemoveSite(IISSiteDetails iisSiteDetails);

        void RemoveAssociatedSites(IISSiteDetails siteDetails);

        #endregion

        #region App Shortcuts

        void SetAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails, List<String> trustedUrls, bool toAppend);
        void UpdateAppShortcutsGatewayUrls(WebReceiverSiteSummary webReceiverSiteSummary);
        void RemoveAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails, List<String> trustedUrls);


        #endregion

        #region HTML5, Authentication, Session State, Bundles, Style, Website-type, Workspace Control, Client Interface, Category Settings
        /// <summary>
        /// Besides the HTML5Settings object, this call takes the Win32 and macOS values and four
        /// flags as separate parameters. Callers must pass all of them on every update.
        /// </summary>
        void UpdateHTML5Config(IISSiteDetails receiverIISDetails, HTML5Settings newHTML5Config, string win32, string macOS, bool updateAtLogin, bool singleTabLaunch,bool enabledHDX);
        void SetAuthenticationMethods(IISSiteDetails iisSiteDetails, List<string> authenticationMethods);
        /// <summary>
        /// The session interval is given in minutes as a Double. The names of the other timeout and
        /// attempt values give no unit.
        /// </summary>
        void SetSessionStateTimeout(IISSiteDetails iisSiteDetails, Double intervalInMinutes, int commAttempts, double commTimeout, int loginFormTimeout);
        void SetBundles(IISSiteDetails iisSiteDetails, AppGroupsInfo bundleInfo);
        void ClearBundles(IISSiteDetails iisSiteDetails);
        void ClearCustomStyle(IISSiteDetails iisSiteDetails);
        void SetCustomStyle(IISSiteDetails iisSiteDetails, StyleInfo customStyle);
        void SetWebsiteType(IISSiteDetails iisSiteDetails, ReceiverExperience websiteType);
        void UpdateWorkspaceControlSettings(IISSiteDetails iisSiteDetails, bool isEnabled, bool autoReconnectAtLogon, LogoffAction logoffAction, bool showReconnectButton, bool showDisconnectButton);
        void SetClientInterfaceSettings(IISSiteDetails iisSiteDetails, bool autoLaunchDesktop, bool desktopViewer, bool nativeConfig, ViewOption viewOption, DefaultView defaultView, int multiClickTimeout);
        void SetCategorySettings(IISSiteDetails iisSiteDetails, bool categoryViewCollapsed, bool moveAppToUncategorized);
        #endregion
    }
}
