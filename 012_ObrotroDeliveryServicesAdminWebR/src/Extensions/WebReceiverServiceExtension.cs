namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands;
    using Obrotro.StoreFront.Model.ReceiverForWeb;

    /// <summary>
    /// Turns saved web site settings into console summary records.
    /// </summary>
    public static class WebReceiverServiceExtension
    {
        public static WebReceiverSiteSummary ToWebReceiverSummary(this WebReceiverService service)
        {
            if (service == null)
            {
                return null;
            }

            var hostBaseUrl = service.Routing == null ? null : service.Routing.HostbaseUrl;
            var client = service.WebReceiver.ClientSettings;
            var server = service.WebReceiver.ServerSettings;
            var plugins = client.PluginAssistant;
            var userInterface = client.UserInterface;
            var discoveryUrl = server.DiscoveryService.Url;
            var storeVirtualPath = service.StoreServiceVirtualPath;

            var summary = new WebReceiverSiteSummary
            {
                Url = hostBaseUrl == null ? null : new Uri(hostBaseUrl, service.VirtualPath).AbsoluteUri,
                UseHttps = hostBaseUrl != null && hostBaseUrl.Scheme == Uri.UriSchemeHttps,
                ServiceId = service.ServiceId,
                IISSiteDetails = new IISSiteDetails { Id = service.SiteId, VirtualPath = service.VirtualPath, FriendlyName = service.FriendlyName },
                StoreVirtualPath = storeVirtualPath,
                StoreUrl = discoveryUrl == null || storeVirtualPath == null ? null : new Uri(discoveryUrl, storeVirtualPath).AbsoluteUri,
                HTML5Setting = ToHTML5Settings(plugins.Html5.Enabled),
                HTML5Version = plugins.Html5.Version == null ? null : plugins.Html5.Version.ToString(),
                Win32Path = plugins.Win32.Path,
                MacOSPath = plugins.MacOS.Path,
                UpdateAtLogin = plugins.UpgradeAtLogin,
                SingleTabLaunch = plugins.Html5.SingleTabLaunch,
                EnabledHDXPlugin = plugins.Enabled,
                SessionStateTimeout = service.WebReceiver.SessionStateTimeout,
                CommAttempts = server.Communication.Attempts,
                CommTimeout = server.Communication.Timeout.TotalSeconds,
                CategoryViewCollapsed = userInterface.CategoryViewCollapsed,
                MoveAppToUncategorized = userInterface.MoveAppToUncategorized,
                IsWorkspaceControlEnabled = userInterface.WorkspaceControl.Enabled,
                AutoReconnectAtLogon = userInterface.WorkspaceControl.AutoReconnectAtLogon,
                LogoffAction = userInterface.WorkspaceControl.LogoffAction,
                ShowReconnectButton = userInterface.WorkspaceControl.ShowReconnectButton,
                ShowDisconnectButton = userInterface.WorkspaceControl.ShowDisconnectButton,
                AutoLaunchDesktop = userInterface.AutoLaunchDesktop,
                DesktopViewer = server.ResourcesService.ShowDesktopViewer,
                NativeConfig = userInterface.ReceiverConfiguration.Enabled,
                ViewOption = UiViewsHelper.ToViewOptions(userInterface.UIViews.ShowAppsView, userInterface.UIViews.ShowDesktopsView),
                DefaultView = UiViewsHelper.ToDefaultView(userInterface.UIViews.DefaultView.ToString()),
                MultiClickTimeout = userInterface.MultiClickTimeout,
                WebsiteType = service.WebReceiver.ClassicReceiverExperience ? ReceiverExperience.Classic : ReceiverExperience.Modern
            };
            summary.AuthenticationMethodNamesList.AddRange(server.Authentication.Methods);
            return summary;
        }

        public static IEnumerable<WebReceiverSiteSummary> ToWebReceiverSummary(this IEnumerable<WebReceiverService> services)
        {
            return services.Select(service => service.ToWebReceiverSummary()).Where(summary => summary != null);
        }

        private static HTML5Settings ToHTML5Settings(Html5ClientMode mode)
        {
            switch (mode)
            {
                case Html5ClientMode.Always:
                    return HTML5Settings.Full;
                case Html5ClientMode.Fallback:
                    return HTML5Settings.Preferred;
                default:
                    return HTML5Settings.Off;
            }
        }
    }
}
