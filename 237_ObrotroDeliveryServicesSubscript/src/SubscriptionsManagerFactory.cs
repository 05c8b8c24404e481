/*
 * Resolves the local subscriptions manager for a store known by its friendly name.
 * GetStoreServiceName reads the feature instances from the registry's lightweight framework
 * controller and keeps those whose class id matches one fixed value. It picks the first of these
 * whose "Friendly Name" data item matches, ignoring case, and builds a service reference from its
 * "SiteID" and "VirtualPath" items. GetSubscriptionsManager then fetches the IWcfServiceControl
 * registered under that reference and returns its SubscriptionsManager. Each failed step throws
 * instead of returning null.
 */
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    using System;
    using System.Linq;
    using ServiceHosting.WindowsServiceHostingApi;
    using Framework.Interfaces;
    using Framework.Install;
    using Framework.Feature.Data;
    using SubscriptionsStore;
    using SubscriptionsStore.Replication;
    using CoreUtilities;

    /// <summary>
    /// Creates subscription managers based on local services which host the local stores.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class SubscriptionsManagerFactory: ISubscriptionsManagerFactory
    {
        /// <summary>
        /// Gets the subscription manager for a given store.
        /// </summary>
        /// <param name="storeName">Store Name.</param>
        /// <returns>IReplicatedSubscriptionManager object.</returns>
        public IReplicatedSubscriptionManager GetSubscriptionsManager(string storeName)
        {
            // If no instance matches, or its reference cannot be built, a plain Exception from
            // GetStoreServiceName passes out of here unchanged.
            var serviceName = GetStoreServiceName(storeName);
            var serviceControl =
                ServiceLocator.ServiceLocation.GetInstance<IWcfServiceControl>(serviceName);

            // The cast uses 'as', so a service of another type is handled the same way as a
            // missing one.
            var storeService = serviceControl as SubscriptionStoreServiceService;
            if (storeService == null)
            {
                Helpers.SubscriptionsSynchroniserTracer.Tracer.WriteError(
                    "SubscriptionsSynchronisationService.GetSubscriptionsManager: Service with id '{0}' does not exist.",
                    serviceName);
                throw new System.InvalidOperationException("The requested service does not exist.");
            }

            // The store service can exist while its manager is still null, so this gives callers
            // an exception rather than a null manager.
            if (storeService.SubscriptionsManager == null)
            {
                Helpers.SubscriptionsSynchroniserTracer.Tracer.WriteError(
                    "SubscriptionsSynchronisationService.Authorize: The subscriptions manager has not been created");
                throw new InvalidOperationException("The subscriptions manager has not been created");
            }

            return storeService.SubscriptionsManager;
        }

        /// <summary>
        /// Gets the name of the store service.
        /// </summary>
        /// <param name="storeFriendlyName">Friendly name of the store.</param>
        private static string GetStoreServiceName(string storeFriendlyName)
        {
            var registry = DSRegistry.GetRegistry();

            var lightweightFrameworkController = registry.LightweightFrameworkController;

            var exisitingWebApplicationInstances =
                lightweightFrameworkController.FeatureInstances
                    .Where(IsWebApplicationInstance)
                    .ToArray();

            var specifiedWebApplicationInstance =
                exisitingWebApplicationInstances.FirstOrDefault(
                    webApp => string.Equals(GetServiceFriendlyName(webApp), storeFriendlyName, StringComparison.OrdinalIgnoreCase));

            // FirstOrDefault means that when two instances share a friendly name, ignoring case,
            // the first in FeatureInstances order is used.
            if (specifiedWebApplicationInstance == null)
                throw new Exception("No specified Store found");

            var specifiedStoreServiceRef = GetServiceRef(specifiedWebApplicationInstance);

            if (specifiedStoreServiceRef == null)
                throw new Exception("No specified Store found");

            return specifiedStoreServiceRef;
        }

        /// <summary>
        /// Determine whether the Feature Instance is a Web Application.
        /// </summary>
        private static bool IsWebApplicationInstance(FeatureInstanceData featureInstanceData)
        {
            // Guid.ToString() gives lowercase hyphenated text, so this is an exact, case-sensitive
            // comparison against the lowercase literal.
            return featureInstanceData.ClassId.ToString() == "1a6f66d6-1128-4c79-ad96-a7a0589f2d58";
        }

        /// <summary>
        /// The friendly name of a feature instance.
        /// </summary>
        private static string GetServiceFriendlyName(FeatureInstanceData featureInstanceData)
        {
            // A missing friendly name is mapped to an empty string, so the comparison never
            // receives null.
            return featureInstanceData.DataItems.GetOrDefault("Friendly Name") ?? "";
        }

        /// <summary>
        /// The ServiceRef of a Store feature instance.
        /// </summary>
        private static string GetServiceRef(FeatureInstanceData featureInstanceData)
        {
            var siteId = featureInstanceData.DataItems.GetOrDefault("SiteID");
            var virtualPath = featureInstanceData.DataItems.GetOrDefault("VirtualPath");

            // Both items are required, and a null return makes GetStoreServiceName throw "No
            // specified Store found".
            if (siteId == null || virtualPath == null)
                return null;

            // For example, SiteID "1" and VirtualPath "/store/a" give "1__store_a", because each
            // slash becomes an underscore.
            return string.Format("{0}_{1}", siteId, virtualPath.Replace('/', '_'));
        }
    }
}
