/*
 * Builds the explicit-JSON authentication capability for a store, but only when a named feature
 * toggle is on. GetCapability checks the toggle through the service locator. It then reads the
 * store's authentication service settings to learn whether the JSON service is enabled. It also
 * joins the default host base URL, the store's authentication virtual path and a fixed suffix into
 * the endpoint URL. Any exception on this path is traced and turned into a null result, as is a
 * toggle that is off or unregistered.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;
using Obrotro.DeliveryServices.ConfigurationApi.Provider.Interfaces;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationApi.Provider.Capabilities
{
    public class ExplicitJsonCapabilityVisitor : IStoreCapabilityVisitor
    {
        private const string FeatureToggleName = "Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson";

        /// <inheritdoc />
        public DeploymentCapability GetCapability(IFrameworkManagement management, StoreService store)
        {
            // The lookups inside can throw, for example when no authentication service matches the
            // store. Such failures are logged and reported as null rather than propagated to the
            // caller.
            try
            {
                if (IsFeatureEnabled())
                {
                    var isEnabled = GetExplicitJsonUrlEnabled(management, store);
                    var urlForStore = GetExplicitJsonUrlForStore(management, store);
                    return new ExplicitJsonCapability(isEnabled, urlForStore);
                }
                return null;
            }
            catch (Exception exception)
            {
                SdkDeploymentDataProvider.Tracer.WriteError(
                    "ExplicitJsonCapabilityVisitor.GetCapability unexpectedly caught exception: {0}", exception);
                return null;
            }
        }
        private static bool IsFeatureEnabled()
        {
            var featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            // A missing IFeatureToggleState registration counts as disabled, so no capability is
            // produced.
            return featureToggleState != null && featureToggleState.IsEnabled(FeatureToggleName);
        }

        private static AuthenticationService GetAuthenticationServiceForStore(IFrameworkManagement frameworkManagement,
            StoreService store)
        {
            var authenticationServices =
                frameworkManagement.GetRootConfigBasedFeatures(new AuthenticationServiceFactory(store.SiteId))
                    .Cast<AuthenticationService>();
            // Paths are compared ignoring case. If several services share the path, the first one
            // returned by the factory wins, and no match yields null.
            return authenticationServices.FirstOrDefault(authService => authService.VirtualPath.Equals(
                store.AuthenticationServiceVirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        private static bool GetExplicitJsonUrlEnabled(IFrameworkManagement management, StoreService store)
        {
            var auth = GetAuthenticationServiceForStore(management, store);
            var authenticationSettings = auth.AuthenticationSettings;
            var explicitBl = authenticationSettings.GetAuthenticationSetting<ExplicitBL>();
            return explicitBl.JsonServiceEnabled;
        }

        private static string GetExplicitJsonUrlForStore(IFrameworkManagement management, StoreService store)
        {
            // The store's authentication virtual path is placed between the default host's
            // absolute URI and the fixed suffix.
            var explicitJsonUrlForStore = HostUtilities.JoinUrlFragments(new[]
            {
                management.GetDefaultHostBaseUrl().AbsoluteUri,
                store.AuthenticationServiceVirtualPath,
                "/ExplicitJson"
            });
            return explicitJsonUrlForStore;
        }
    }
}
