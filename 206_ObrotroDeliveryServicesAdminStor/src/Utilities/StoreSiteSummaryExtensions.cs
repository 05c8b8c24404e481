/*
 * Passes a change in an authentication service's protocol settings on to every store that uses
 * that service. UpdateServicesAboutAuthChange first finds those stores. It then copies the
 * protocol enabled flags onto each store's Web Receiver sites, and disables remote access for the
 * stores unless AG passthrough is deployed and enabled. Finally it passes the
 * change-expired-password setting to the PNA stores on that service. Only protocols that Web
 * Receiver supports and does not configure on its own are copied automatically; each site keeps
 * its own setting for the rest. A Web Receiver site is written only when its method list actually
 * changes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;

namespace Obrotro.DeliveryServices.Admin.Stores.Utilities
{
    /// <summary>
    /// Master extension class for StoreControl
    /// </summary>
    public static class StoreSiteSummaryExtensions
    {
        public static void UpdateServicesAboutAuthChange(this StoreSiteSummary storeSiteSummary)
        {
            var associatedStores = StoresController.GetStoresUsingAuthService(storeSiteSummary.AuthSummary);

            // This reads AuthSummary.Protocols, so the summary must already hold the new enabled
            // flags before this method is called.
            UpdateProtocolsForRfWebSites(storeSiteSummary.AuthSummary.Protocols, associatedStores);
            UpdateRemoteAccess(storeSiteSummary.AuthSummary, associatedStores);
            // The password option is worked out from this store's summary and then applied to
            // every PNA store on the same authentication service.
            var allowPasswordExpiry = LegacySupportUtilities.GetAllowUserToChangeExpiredPassword(storeSiteSummary);
            var legacySupportBL =IoC.Resolve<ILegacySupportBL>();
            legacySupportBL.SetPasswordChangeOptionForPnaStoresUsingAuthService(storeSiteSummary.AuthSummary.IISSiteDetails, allowPasswordExpiry);
        }

        private static void UpdateProtocolsForRfWebSites(List<AuthenticationProtocol> updatedProtocols, List<StoreSiteSummary> associatedStoresSiteSummaries)
        {
            Logger.TraceInfo("[StoreSiteSummaryExtension::UpdateProtocolsForRfWebSites] Protocols to update {0}", string.Join(", ", updatedProtocols.Select(p => string.Format("{0} -> {1}", p.ProtocolChoice, p.Enabled)).ToArray()));

            var supportedProtocols = WebReceiversController.GetSupportedAuthenticationProtocols(updatedProtocols);

            Logger.TraceInfo("[StoreSiteSummaryExtension::UpdateProtocolsForRfWebSites] Supported protocols {0}", string.Join(", ", supportedProtocols.Select(p => string.Format("{0} -> {1}", p.ProtocolChoice, p.Enabled)).ToArray()));

            // Protocols that Web Receiver configures on its own are dropped here, so their
            // per-site settings are never touched.
            var webReceiverOnlyProtocols = supportedProtocols.Where((p) => !WebReceiversController.IsConfiguredIndependentlyForWebReceiver(p)).ToList();

            Logger.TraceInfo("[StoreSiteSummaryExtension::UpdateProtocolsForRfWebSites] Auto-update protocols {0}", string.Join(", ", webReceiverOnlyProtocols.Select(p => string.Format("{0} -> {1}", p.ProtocolChoice, p.Enabled)).ToArray()));

            // The protocols are split by their enabled flag. For example, A -> True and B -> False
            // gives enabled [A] and disabled [B].
            var enabledProtocols = webReceiverOnlyProtocols.Where(p => p.Enabled).Select(p => p.ProtocolChoice).ToList();
            var disabledProtocols = webReceiverOnlyProtocols.Where(p => !p.Enabled).Select(p => p.ProtocolChoice).ToList();

            // Loop through all the stores that use the same auth service and update the method on Web Receivers
            foreach (StoreSiteSummary currentStore in associatedStoresSiteSummaries)
            {
                // Every Web Receiver site of every associated store gets the same two lists.
                SetSiteAuthMethods(enabledProtocols, disabledProtocols, currentStore.WebReceiverSummaries);
            }
        }

        private static void SetSiteAuthMethods(IList<string> enabledProtocols, IList<string> disabledProtocols, List<WebReceiverSiteSummary> associatedWebReceivers)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("[StoreSiteSummaryExtension::SetSiteAuthMethods] Enabled = {0}, Disabled = {1}", string.Join(":", enabledProtocols.ToArray()), string.Join(":", disabledProtocols.ToArray())));

            // With nothing to add or remove, the method returns before resolving the business
            // layer.
            if (enabledProtocols.Count == 0 && disabledProtocols.Count == 0)
            {
                return;
            }

            var webReceiversBL = IoC.Resolve<IWebReceiversBL>();

            foreach (WebReceiverSiteSummary rfSite in associatedWebReceivers)
            {
                // This list is changed with AddRange and Remove below, and then passed to the
                // business layer as the new method set.
                var currentMethods = rfSite.AuthenticationMethodNamesList;
                var methodsUpdated = false;

                // Example: a site with [A, B], enabled [A, C] and disabled [B, D] gives
                // methodsNotInSite [C] and methodsInSite [B]. The site ends with [A, C].
                var methodsNotInSite = enabledProtocols.Where(p => !currentMethods.Contains(p)).ToList();
                var methodsInSite = disabledProtocols.Where(currentMethods.Contains).ToList();

                if (methodsNotInSite.Count > 0)
                {
                    currentMethods.AddRange(methodsNotInSite);
                    methodsUpdated = true;
                }

                if (methodsInSite.Count > 0)
                {
                    foreach (var methodToRemove in methodsInSite)
                    {
                        currentMethods.Remove(methodToRemove);
                    }
                    methodsUpdated = true;
                }

                // A site that already has every enabled protocol and none of the disabled ones
                // skips the write.
                if (methodsUpdated)
                {
                    // Update the enabled flags
                    webReceiversBL.SetAuthenticationMethods(rfSite.IISSiteDetails, currentMethods);
                }
            }
        }

        private static void UpdateRemoteAccess(AuthenticationSiteSummary authSummary, List<StoreSiteSummary> storesUsingAuthService)
        {
            // Remote access is left alone only when passthrough is deployed and enabled. In every
            // other case, all stores on the service have remote access disabled.
            var agPassthroughIsDeployedAndEnabled = IsAGPassthroughDeployedAndEnabled(authSummary);

            Logger.TraceInfo("[StoreSiteSummaryExtension::UpdateRemoteAccess] IsAGPassthroughDeployedAndEnabled={0}", agPassthroughIsDeployedAndEnabled);

            // no change to remote access if access gateway passthrough is enabled
            if (agPassthroughIsDeployedAndEnabled)
            {
                return;
            }

            RemoteAccessController.DisableRemoteAccessForStores(storesUsingAuthService);
        }

        private static bool IsAGPassthroughDeployedAndEnabled(AuthenticationSiteSummary authSummary)
        {
            var agPassthroughIsDeployedAndEnabled = false;

            try
            {
                // A null summary leaves protocols null, which sends the check to the fallback
                // below. In that case the fallback also returns false.
                List<AuthenticationProtocol> protocols = (null != authSummary) ? authSummary.Protocols : null;

                // protocol is deployed. get the the protocol and see if it's enabled
                var protocol = protocols == null ? null : protocols.FirstOrDefault(Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers.AGPassthrough.IsAGPassthroughProtocol());
                // If the protocol list contains the AG passthrough entry, its Enabled flag decides
                // the result. Otherwise the site-level check on the IIS site details decides.
                if (null != protocol)
                {
                    agPassthroughIsDeployedAndEnabled = protocol.Enabled;
                    Logger.TraceInfo("(protocol) agPassthroughIsDeployedAndEnabled = {0}", agPassthroughIsDeployedAndEnabled);
                }
                else
                {
                    // not aware of this passthrough authentication. 
                    // proceed to claim with V1
                    agPassthroughIsDeployedAndEnabled = null != authSummary && AGPassthrough.IsDeployedAndEnabled(authSummary.IISSiteDetails);
                }
            }
            catch (System.Exception)
            {
                // there was an exception trying to read the AGPassthrough configuration. 
                // log it and treat this as being not deployed and proceed with disabling remote access
                Logger.TraceInfo("Failed to read AGPassthrough configuration, treat as disabled");
                agPassthroughIsDeployedAndEnabled = false;
            }

            return agPassthroughIsDeployedAndEnabled;
        }
    }                                                               
}
