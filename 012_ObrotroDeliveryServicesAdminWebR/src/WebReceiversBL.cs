/*
 * Exposes web receiver administration as methods that each build one command object from their
 * arguments and run it on a new runner from the inherited CommandRunnerFactory, usually after
 * writing a log entry. Most methods only push changes. The read methods take their results from
 * the command object once it has run. Both GetSummary overloads turn services into site summaries
 * and then empty each summary's status messages, so callers start with no old messages.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Extensions;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Properties;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell
{
    /// <summary>
    /// Marks the class's literal strings, such as the trace texts, as not for localization. The
    /// Info-level messages come from the Resources strings instead.
    /// </summary>
    [Localizable(false)]
    public class WebReceiversBL : PowerShellModule, IWebReceiversBL
    {
        /// <summary>
        /// Name and ModuleFile are inherited members. ModuleFile is given as a path relative to the
        /// module root, under the Cmdlets folder.
        /// </summary>
        public WebReceiversBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Name = "WebReceiverModule";
            this.ModuleFile = @"Cmdlets\WebReceiverModule.psm1";
        }

        /// <summary>
        /// Runs the services query scoped to one site. SingleOrDefault returns null when the query
        /// finds no service and throws InvalidOperationException when it finds more than one, so
        /// callers must handle a null result.
        /// </summary>
        public WebReceiverService GetWebReceiverObject(IISSiteDetails site)
        {
            Logger.TraceInfo("Getting WebReceiver");
            var cmd = new GetWebReceiverServices(site);
            CommandRunnerFactory.Create().RunCommand(cmd);
            return cmd.WebReceiverServices.SingleOrDefault();
        }

        public void SaveWebReceiverObject(WebReceiverService webReceiverService)
        {
            Logger.TraceInfo("Saving WebReceiver {0}", webReceiverService.VirtualPath);
            var cmd = new SaveWebReceiverObject(webReceiverService);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// With no site argument the command lists every web receiver service. ToList materialises
        /// the converted summaries, so ForEach clears status messages on the same objects that are
        /// returned.
        /// </summary>
        public List<WebReceiverSiteSummary> GetSummary()
        {
            Logger.TraceInfo("Getting sites list");
            var cmd = new GetWebReceiverServices();
            CommandRunnerFactory.Create().RunCommand(cmd);
            var summaries = cmd.WebReceiverServices.ToWebReceiverSummary().ToList();
            summaries.ForEach(ResetSummaryStatus);
            return summaries;
        }

        /// <summary>
        /// GetWebReceiverObject can return null for an unknown site. ResetSummaryStatus skips a
        /// null summary rather than failing.
        /// </summary>
        public WebReceiverSiteSummary GetSummary(IISSiteDetails iisSiteDetails)
        {
            Logger.TraceInfo("Getting site summary");
            WebReceiverService webReceiver = GetWebReceiverObject(iisSiteDetails);
            var summary = webReceiver.ToWebReceiverSummary();
            ResetSummaryStatus(summary);
            return summary;
        }

        public void CreateSite(CreateSiteInfo createSiteInfo)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Creating_Web_site, createSiteInfo.IISSiteDetails.FriendlyName));
            var cmd = new CreateSiteCommand(createSiteInfo);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// Only the summary's IISSiteDetails and the new URL reach the command; the rest of the
        /// summary is not used here.
        /// </summary>
        public void UpdateStoreUrl(WebReceiverSiteSummary receiverSummary, string storeUrl)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Updating_Store_url, receiverSummary.IISSiteDetails.FriendlyName));
            var cmd = new UpdateStoreUrlCommand(receiverSummary.IISSiteDetails, storeUrl);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// The HTML5 settings reach the command as the text produced by their ToString. No log
        /// entry is written for this change.
        /// </summary>
        public void UpdateHTML5Config(IISSiteDetails receiverIISDetails, HTML5Settings newHTML5Config, string win32, string macOS, bool updateAtLogin, bool singleTabLaunch, bool enabledHDX)
        {
            var cmd = new UpdateHTML5ConfigCommand(receiverIISDetails, newHTML5Config.ToString(), win32, macOS, updateAtLogin, singleTabLaunch, enabledHDX);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        public void RemoveSite(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Removing_Web_site, iisSiteDetails.FriendlyName));

            var cmd = new RemoveSiteCommand(iisSiteDetails);

            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        public void RemoveAssociatedSites(IISSiteDetails siteDetails)
        {
            Logger.Info(string.Format(Resources.WebReceiversBL_Removing_Receiver_for_web_ForStore, siteDetails.FriendlyName));
            var cmd = new RemoveSiteForStoreCommand(siteDetails);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// toAppend picks the log message and is also passed to the command. For example, true logs
        /// the appending message, while false logs the adding message for the same site name.
        /// </summary>
        public void SetAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails, List<string> trustedUrls, bool toAppend)
        {
            Logger.Info(
                toAppend
                    ? string.Format(Resources.WebReceiversBL_Appending_AppShortcuts, iisSiteDetails.FriendlyName)
                    : string.Format(Resources.WebReceiversBL_Adding_AppShortcuts_TrustedUrls, iisSiteDetails.FriendlyName));

            var cmd = new SetAppShortcutsTrustedUrlsCommand(iisSiteDetails, trustedUrls, toAppend);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        public void UpdateAppShortcutsGatewayUrls(WebReceiverSiteSummary siteSummary)
        {
            Logger.Info(Resources.WebReceiversBL_Updating_AppShortcuts_GatewayUrls, siteSummary.IISSiteDetails.FriendlyName);
            var cmd = new UpdateAppShortcutsGatewayUrlsCommand(siteSummary);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// A null or empty list logs the "remove all" message, and any other list logs the ordinary
        /// removal message. Either way the list, null included, goes unchanged to the command,
        /// which decides what an empty list removes.
        /// </summary>
        public void RemoveAppShortcutsTrustedUrls(IISSiteDetails iisSiteDetails, List<string> trustedUrls)
        {
            if (trustedUrls == null || trustedUrls.Count <= 0)
            {
                Logger.Info(string.Format(Resources.WebReceiversBL_RemoveAll_AppShortcuts, iisSiteDetails.FriendlyName));
            }
            else
            {
                Logger.Info(string.Format(Resources.WebReceiversBL_Remove_AppShortcuts, iisSiteDetails.FriendlyName));
            }

            var cmd = new RemoveAppShortcutsTrustedUrlsCommand(iisSiteDetails, trustedUrls);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

          /// <summary>
          /// Clears StatusMessages in place, so the caller's summary object is changed. A null
          /// summary is ignored, which lets GetSummary for a missing site return null without
          /// error.
          /// </summary>
          private void ResetSummaryStatus(WebReceiverSiteSummary summary)
        {
            if (summary != null)
            {
                Logger.TraceInfo("ResetSummaryStatus:");
                summary.StatusMessages.Clear();
            }
        }


        /// <summary>
        /// The list of method names is handed to the command as given, with no check or
        /// de-duplication here.
        /// </summary>
        public void SetAuthenticationMethods(IISSiteDetails iisSiteDetails, List<string> authenticationMethods)
        {
            Logger.Info(Resources.WebReceiversBL_SetAuthenticationMethods, iisSiteDetails.FriendlyName);
            var cmd = new SetAuthenticationMethodsCommand(iisSiteDetails, authenticationMethods);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

  
        /// <summary>
        /// All four timing and retry values pass through unconverted, so their units are whatever
        /// the command expects; only the interval is named as minutes.
        /// </summary>
        public void SetSessionStateTimeout(IISSiteDetails iisSiteDetails, double intervalInMinutes, int commAttempts, double commTimeout, int loginFormTimeout)
        {
            Logger.Info(Resources.WebReceiversBL_SetSessionStateTimeout, iisSiteDetails.FriendlyName);
            var cmd = new SetSessionStateTimeoutCommand(iisSiteDetails, intervalInMinutes, commAttempts, commTimeout, loginFormTimeout);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// The whole AppGroupsInfo goes to the command in one run; ClearBundles below uses a
        /// separate command rather than passing an empty value.
        /// </summary>
        public void SetBundles(IISSiteDetails iisSiteDetails, AppGroupsInfo appGroupsInfo)
        {
            Logger.Info(Resources.WebReceiversBL_SetBundles, iisSiteDetails.FriendlyName);
            var command = new SetBundlesCommand(iisSiteDetails, appGroupsInfo);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void ClearBundles(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.WebReceiversBL_ClearBundles, iisSiteDetails.FriendlyName);
            var command = new ClearBundlesCommand(iisSiteDetails);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void ClearCustomStyle(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.WebReceiversBL_ClearCustomStyle, iisSiteDetails.FriendlyName);
            var command = new ClearCustomStyleCommand(iisSiteDetails);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void SetCustomStyle(IISSiteDetails iisSiteDetails, StyleInfo customStyle)
        {
            Logger.Info(Resources.WebReceiversBL_SetCustomStyle, iisSiteDetails.FriendlyName);
            var command = new SetCustomStyleCommand(iisSiteDetails, customStyle);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void SetWebsiteType(IISSiteDetails iisSiteDetails, ReceiverExperience websiteType)
        {
            Logger.Info(Resources.WebReceiversBL_SetWebsiteType, iisSiteDetails.FriendlyName);
            var command = new SetWebsiteTypeCommand(iisSiteDetails ,websiteType);
            CommandRunnerFactory.Create().RunCommand(command);
        }


        #region WorkspaceControlSettings

        /// <summary>
        /// All five workspace control options are sent together in one command, so a caller
        /// changing one option must supply the current values of the others.
        /// </summary>
        public void UpdateWorkspaceControlSettings(IISSiteDetails iisSiteDetails, bool isEnabled, bool autoReconnectAtLogon,
            LogoffAction logoffAction, bool showReconnectButton, bool showDisconnectButton)
        {
            Logger.Info(Resources.WebReceiversBL_Get_AppShortcuts, iisSiteDetails.FriendlyName);
            var cmd = new UpdateWorkspaceControlSettingsCommand(iisSiteDetails, isEnabled, autoReconnectAtLogon, logoffAction, showReconnectButton, showDisconnectButton);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        #endregion


        #region ClientInterfaceSettings

        /// <summary>
        /// As with workspace control, every client interface option is sent in one command, so
        /// callers must pass current values for the settings they leave unchanged.
        /// </summary>
        public void SetClientInterfaceSettings(IISSiteDetails iisSiteDetails, bool autoLaunchDesktop, bool desktopViewer,
            bool nativeConfig, ViewOption viewOption, DefaultView defaultView, int multiClickTimeout)
        {

            Logger.Info(Resources.WebReceiversBL_Get_AppShortcuts, iisSiteDetails.FriendlyName);
            var cmd = new SetClientInterfaceSettings(iisSiteDetails, autoLaunchDesktop, desktopViewer, nativeConfig, viewOption, defaultView, multiClickTimeout);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        /// <summary>
        /// Both category flags go to a single command, and no log entry is written for this change.
        /// </summary>
        public void SetCategorySettings(IISSiteDetails iisSiteDetails, bool categoryViewCollapsed, bool moveAppToUncategorized)
        {
            var cmd = new SetCategoryViewCollapsedCommand(iisSiteDetails, categoryViewCollapsed, moveAppToUncategorized);
            CommandRunnerFactory.Create().RunCommand(cmd);
        }

        #endregion
    }
}
