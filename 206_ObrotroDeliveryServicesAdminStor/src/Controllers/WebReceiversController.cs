/*
 * Static helpers for a store's web sites: they narrow authentication packages and protocols to
 * those a web site can use, build the text listing a site's authentication methods, and open the
 * multi-page property dialog for editing a site. The filters use the extension methods at the end,
 * which test a protocol choice against name lists held by WebReceiverSiteSummary. The edit dialog
 * keeps two page view models in static fields so that ToggleClassicExperiencePages can reach them;
 * both are replaced on every edit, and a dialog closed with OK publishes a store configuration
 * changed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.PropertyPage;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AdvancedSettings;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AppShortcuts;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ClientInterfaceSettings;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CategorySettings;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CustomizeSite;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureSessionTimeout;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SpecifyAuthMethods;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.WorkspaceControl;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Microsoft.Practices.Composite.Events;
using Properties = Obrotro.DeliveryServices.Admin.Stores.Properties;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.Controllers
{
    internal static class WebReceiversController
    {
        //Need a refernce to the CustomizeSitePageViewModel to be able to switch between the corresponding pages 
        private static Pages.WebReceivers.CustomizeSite.CustomizeSitePageViewModel customizeSitePageViewModel;
        //Need a reference to ManageAppGroupsPageViewModel to be able to switch between the corresponding pages
        private static Pages.WebReceivers.ManageAppGroups.ManageAppGroupsPageViewModel manageAppGroupPageViewModel;
        
        /// <summary>
        /// Resolved from the IoC container on every access rather than cached.
        /// </summary>
        private static IWebReceiversBL WebReceiverBL { get { return IoC.Resolve<IWebReceiversBL>(); } }

        /// <summary>
        /// Keeps only packages whose ProtocolChoice is in the web-site-valid name list. Null or
        /// empty input returns null rather than an empty list, so callers must check for null;
        /// non-empty input with no valid packages returns an empty list.
        /// </summary>
        internal static List<AuthenticationPackage> GetSupportedAuthenticationPackages(List<AuthenticationPackage> allAuthPackages)
        {
            Logger.TraceInfo("WebReceiversController.GetSupportedAuthenticationPackages");

            if (allAuthPackages == null || allAuthPackages.Count <= 0)
            {
                return null;
            }
            return allAuthPackages.Where(package => IsValidForWebReceiver(package)).ToList();
        }

        /// <summary>
        /// Applies the same filter to protocols, with the same null result for null or empty input
        /// and no trace logging.
        /// </summary>
        internal static List<AuthenticationProtocol> GetSupportedAuthenticationProtocols(List<AuthenticationProtocol> allAuthProtocols)
        {
            if (allAuthProtocols == null || allAuthProtocols.Count <= 0)
            {
                return null;
            }
            return allAuthProtocols.Where(protocol => IsValidForWebReceiver(protocol)).ToList();
        }

        /// <summary>
        /// Builds a new list on each call, so a caller may change the returned list without
        /// affecting later calls.
        /// </summary>
        internal static List<string> GetDefaultProtocolChoices()
        {
            return new List<string> { "ExplicitForms", "GallaVik" };
        }

        /// <summary>
        /// Builds the readable list of a site's authentication methods from the protocols of the
        /// store the site belongs to. The store is found by comparing its URL with the site's
        /// StoreUrl, ignoring case, and the first match is used.
        /// </summary>
        internal static string GetSiteAuthenticationMethodDisplayNames(WebReceiverSiteSummary webReceiverSite)
        {
            if (webReceiverSite == null)
            {
                throw new ArgumentNullException("webReceiverSite");
            }
            StoreSiteSummary storeSummary = StoresController.AllStoreSummaries.FirstOrDefault(s => s.Url.Equals(webReceiverSite.StoreUrl, System.StringComparison.OrdinalIgnoreCase));
            // An unknown store, or one without an auth summary, yields an empty string, which
            // differs from the no-methods resource text returned at the end.
            if (storeSummary == null || storeSummary.AuthSummary == null)
            {
                // No user authentication so no display names to return.
                return string.Empty;
            }
            // CustomForms is looked up once; when present and enabled, it stands in for
            // ExplicitForms below.
            var customFormsProtocol = storeSummary.AuthSummary.Protocols.FirstOrDefault(protocol => protocol.ProtocolChoice == "CustomForms");
            bool customFormsEnabled = customFormsProtocol != null && customFormsProtocol.Enabled;
            // Keyed by DisplayOrder, so names come out in ascending display order whatever order
            // the site lists its methods in. Add throws ArgumentException if two matched methods
            // share an order, which includes ExplicitForms after substitution together with
            // CustomForms itself.
            var displayNames = new SortedDictionary<int, string>();
            foreach (string authenticationMethodName in webReceiverSite.AuthenticationMethodNamesList)
            {
                var protocol = storeSummary.AuthSummary.Protocols.FirstOrDefault(p => p.ProtocolChoice == authenticationMethodName);
                if (protocol != null)
                {
                    int displayOrder = protocol.DisplayOrder;
                    string displayName = protocol.DisplayName;
                    // Example: with CustomForms enabled at order 3, a site listing ExplicitForms
                    // stores CustomForms's display name under key 3 instead of ExplicitForms's own
                    // order and name.
                    if (protocol.ProtocolChoice == "ExplicitForms" && customFormsEnabled)
                    {
                        displayOrder = customFormsProtocol.DisplayOrder;
                        displayName = customFormsProtocol.DisplayName;
                    }

                    displayNames.Add(displayOrder, displayName);
                }
            }

            if (displayNames.Count != 0)
            {
                // Folds the names pairwise with the format resource: for names A, B and C in
                // display order the result is Format(Format(A, B), C), and a single name is
                // returned as it is.
                return displayNames.Values.Aggregate((a, b) => string.Format(Properties.Resources.WebReceiverSite_AuthenticationMethodsListFormat, a, b));
            }

            // Reached when the site lists no methods, or when none of them matches a store
            // protocol.
            return Properties.Resources.WebReceiverSite_NoAuthenticationMethods;
        }

        /// <summary>
        /// Opens the editor with no particular start page by passing an empty page id.
        /// </summary>
        internal static void EditWebReceiverSite(PluggableScopeNodeBase scopeNode, StoreSiteSummary storeSummary, WebReceiverSiteSummary webReceiverSummary)
        {
            EditWebReceiverSite(scopeNode, storeSummary, webReceiverSummary, string.Empty);
        }

        /// <summary>
        /// Builds the site's property pages, shows them, and announces a possible change if the
        /// dialog closes with OK. Each page gets its own view model bound to webReceiverSummary,
        /// and the pages appear in the order they are added here.
        /// </summary>
        internal static void EditWebReceiverSite(PluggableScopeNodeBase scopeNode, StoreSiteSummary storeSummary, WebReceiverSiteSummary webReceiverSummary, string showPageId)
        {
            using (var propertyDialogController = IoC.Resolve<PropertyDialogController>())
            {
                var pages = new List<WizardPageBase>();
                var categoryViewModel = new CategorySettingsViewModel();
                categoryViewModel.SetWebReceiver(webReceiverSummary);
                pages.Add(new CategorySettingsPage(categoryViewModel));

                // Stored in the static field, overwriting any earlier dialog's view model, because
                // ToggleClassicExperiencePages reads these fields.
                customizeSitePageViewModel = new CustomizeSitePageViewModel();
                customizeSitePageViewModel.SetWebReceiver(webReceiverSummary);
                pages.Add(new CustomizeSitePage(customizeSitePageViewModel));

                manageAppGroupPageViewModel = new ManageAppGroupsPageViewModel();
                manageAppGroupPageViewModel.SetWebReceiver(webReceiverSummary);
                pages.Add(new ManageAppGroupsPage(manageAppGroupPageViewModel));

                // Modern sites hide the customize-site and app-group pages. This must run after
                // both static fields are set; otherwise the toggle would act on the previous
                // dialog's view models, or on null on a first call.
                if (webReceiverSummary.WebsiteType == Obrotro.DeliveryServices.Admin.WebReceiver.Model.ReceiverExperience.Modern)
                {
                    ToggleClassicExperiencePages(false);
                }
                // add the authentication methods page only if the store is not anonymous.
                if (!storeSummary.IsAnonymous)
                {
                    var specifyAuthMethodsViewModel = new SpecifyAuthMethodsViewModel();
                    specifyAuthMethodsViewModel.SetSiteSummaries(storeSummary, webReceiverSummary);
                    pages.Add(new SpecifyAuthMethodsPage(specifyAuthMethodsViewModel));
                }

                var appShortcutsViewModel = new ManageAppShortcutsViewModel();
                appShortcutsViewModel.SetWebReceiver(webReceiverSummary);
                pages.Add(new ManageAppShortcutsPage(appShortcutsViewModel));

                var configureHTML5ViewModel = new ConfigureHTML5ViewModel();
                configureHTML5ViewModel.SetWebReceiver(webReceiverSummary);
                pages.Add(new ConfigureHTML5Page(configureHTML5ViewModel));

                var configureSessionTimeoutViewModel = new ConfigureSessionTimeoutViewModel();
                configureSessionTimeoutViewModel.SetWebReceiver(webReceiverSummary);
                pages.Add(new ConfigureSessionTimeoutPage(configureSessionTimeoutViewModel));

                var workspaceControlViewModel = new WorkspaceControlViewModel();
                workspaceControlViewModel.SetWebReceiver(webReceiverSummary);
                pages.Add(new WorkspaceControlPage(workspaceControlViewModel));

                var clientInterfaceSettingsViewModel = new ClientInterfaceSettingsViewModel();
                clientInterfaceSettingsViewModel.SetWebReceiver(webReceiverSummary);
                pages.Add(new ClientInterfaceSettingsPage(clientInterfaceSettingsViewModel));

                // Only the advanced settings page also gets the full web receiver service object,
                // which is loaded from the site's IIS details before the dialog opens.
                WebReceiverService webReceiverModel = WebReceiverBL.GetWebReceiverObject(webReceiverSummary.IISSiteDetails);
                var advancedSettingsViewModel = new AdvancedWebReceiverSettingsViewModel();
                advancedSettingsViewModel.SetWebReceiver(webReceiverSummary);
                advancedSettingsViewModel.SetWebReceiverModel(webReceiverModel);
                pages.Add(new AdvancedWebReceiverSettingsPage(advancedSettingsViewModel));

                propertyDialogController.Pages.AddRange(pages);

                // The title includes the site's IIS virtual path, and showPageId is passed on as
                // given.
                if (propertyDialogController.ShowPropertyPage(null, string.Format(Properties.Resources.EditSite_Title, webReceiverSummary.IISSiteDetails.VirtualPath), showPageId) == DialogResult.OK)
                {
                    // let everyone know that we may have changes.
                    IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();
                    eventAggregator.GetEvent<StoreConfigurationChangedEvent>().Publish(storeSummary);
                }
            }
        }
        /// <summary>
        /// Shows or hides the two classic-experience pages through their view models' IsVisible
        /// flags; in this code it is only called with false.
        /// </summary>
        private static void ToggleClassicExperiencePages(bool isVisible)
        {
            customizeSitePageViewModel.IsVisible = isVisible;
            manageAppGroupPageViewModel.IsVisible = isVisible;
        }

        /// <summary>
        /// Extension test used by the filters above: returns true when the protocol is not null and
        /// its ProtocolChoice equals an entry in the web-site-valid name list.
        /// </summary>
        public static bool IsValidForWebReceiver(this AuthenticationProtocol protocol)
        {
            return protocol != null && WebReceiverSiteSummary.AuthenticationMethodNamesValidforRfWeb.Any(p => p.Equals(protocol.ProtocolChoice));
        }

        /// <summary>
        /// Package counterpart of the protocol test, with the same null handling.
        /// </summary>
        public static bool IsValidForWebReceiver(this AuthenticationPackage package)
        {
            return package != null && WebReceiverSiteSummary.AuthenticationMethodNamesValidforRfWeb.Any(p => p.Equals(package.ProtocolChoice));
        }

        /// <summary>
        /// Returns true for a non-null protocol whose choice is in the list of independently
        /// configured methods; a null protocol gives false rather than throwing.
        /// </summary>
        public static bool IsConfiguredIndependentlyForWebReceiver(this AuthenticationProtocol protocol)
        {
            return protocol != null && WebReceiverSiteSummary.AuthenticationMethodNamesConfiguredIndependently.Any(p => p.Equals(protocol.ProtocolChoice));
        }

        /// <summary>
        /// Package counterpart of the independently-configured test.
        /// </summary>
        public static bool IsConfiguredIndependentlyForWebReceiver(this AuthenticationPackage package)
        {
            return package != null && WebReceiverSiteSummary.AuthenticationMethodNamesConfiguredIndependently.Any(p => p.Equals(package.ProtocolChoice));
        }

        /// <summary>
        /// Returns true for a non-null protocol whose choice is in the list of methods configured
        /// through the authentication service.
        /// </summary>
        public static bool IsConfiguredViaAuthServiceForWebReceiver(this AuthenticationProtocol protocol)
        {
            return protocol != null && WebReceiverSiteSummary.AuthenticationMethodNamesConfiguredViaAuthService.Any(p => p.Equals(protocol.ProtocolChoice));
        }

        /// <summary>
        /// Package counterpart of the authentication-service test.
        /// </summary>
        public static bool IsConfiguredViaAuthServiceForWebReceiver(this AuthenticationPackage package)
        {
            return package != null && WebReceiverSiteSummary.AuthenticationMethodNamesConfiguredViaAuthService.Any(p => p.Equals(package.ProtocolChoice));
        }
    }
}
