// The admin web site model's WebReceiverSiteSummary: one web site as the console shows it, read
// from the site's configuration or from the script module's summary objects.
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.Model
{
    public class WebReceiverSiteSummary : SiteSummaryBase
    {
        private readonly List<string> authenticationMethodNamesList = new List<string>();
        private readonly List<string> appShortcutTrustedUrls = new List<string>();

        static WebReceiverSiteSummary()
        {
            // The methods a web site can offer (the web receiver's own list of valid methods).
            AuthenticationMethodNamesValidforRfWeb = new List<string> { "ExplicitForms", "IntegratedWindows", "Certificate", "GallaVik", "GenericForms", "Forms-Saml" };
            AuthenticationMethodNamesConfiguredIndependently = new List<string>();
            AuthenticationMethodNamesConfiguredViaAuthService = new List<string>();
        }

        /// <summary>Protocol choices a web site can use.</summary>
        public static List<string> AuthenticationMethodNamesValidforRfWeb { get; private set; }

        /// <summary>Protocol choices a web site configures by itself, apart from its store's authentication service.</summary>
        public static List<string> AuthenticationMethodNamesConfiguredIndependently { get; private set; }

        /// <summary>Protocol choices a web site takes from its store's authentication service.</summary>
        public static List<string> AuthenticationMethodNamesConfiguredViaAuthService { get; private set; }

        public string StoreUrl { get; set; }
        public string StoreVirtualPath { get; set; }
        public bool IsAnonymousStore { get; set; }
        public List<string> AuthenticationMethodNamesList { get { return authenticationMethodNamesList; } }

        public HTML5Settings HTML5Setting { get; set; }
        public string HTML5Version { get; set; }
        public string Win32Path { get; set; }
        public string MacOSPath { get; set; }
        public string WindowsInstallerVirtualPath { get; set; }
        public string WindowsInstallerUploadPath { get; set; }
        public string MacInstallerVirtualPath { get; set; }
        public string MacInstallerUploadPath { get; set; }
        public InstallerSourceType InstallerWindowsSourceType { get; set; }
        public InstallerSourceType InstallerMacSourceType { get; set; }
        public bool UpdateAtLogin { get; set; }
        public bool SingleTabLaunch { get; set; }
        public bool EnabledHDXPlugin { get; set; }

        public int SessionStateTimeout { get; set; }
        public int CommAttempts { get; set; }
        public double CommTimeout { get; set; }
        public int SignInTimeout { get; set; }

        public bool CategoryViewCollapsed { get; set; }
        public bool MoveAppToUncategorized { get; set; }

        public bool IsWorkspaceControlEnabled { get; set; }
        public bool AutoReconnectAtLogon { get; set; }
        public LogoffAction LogoffAction { get; set; }
        public bool ShowReconnectButton { get; set; }
        public bool ShowDisconnectButton { get; set; }

        public bool AutoLaunchDesktop { get; set; }
        public bool DesktopViewer { get; set; }
        public bool NativeConfig { get; set; }
        public ViewOption ViewOption { get; set; }
        public DefaultView DefaultView { get; set; }
        public int MultiClickTimeout { get; set; }

        public ReceiverExperience WebsiteType { get; set; }

        public string AppShortcutViewUrl { get; set; }
        public List<string> AppShortcutTrustedUrls { get { return appShortcutTrustedUrls; } }
        public int CommunicationTimeoutDuration { get; set; }
        public StyleInfo DefaultStyle { get; set; }
        public StyleInfo CustomStyle { get; set; }
        public Dictionary<string, string> AppGroupTiles { get; set; }
        public AppGroupsInfo AppGroupsInfo { get; set; }

        /// <summary>The site's own style, else the default one.</summary>
        public StyleInfo GetCurrentStyle()
        {
            return CustomStyle ?? DefaultStyle;
        }

        public override string ServiceUrlName
        {
            get { return "Receiver for Web"; }
        }

        public override string ServiceUrl
        {
            get { return Url; }
        }
    }
}
