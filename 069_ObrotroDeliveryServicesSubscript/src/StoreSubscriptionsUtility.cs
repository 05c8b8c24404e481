namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.SubscriptionsStore.Cmdlets.ImportExport;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Utility methods for importing/exporting store subscriptions.
    /// </summary>
    internal static class StoreSubscriptionsUtility
    {
        /// <summary>
        /// Finds a store service given a provider (web service) name or a store name.
        /// </summary>
        /// <param name="storeIdentifingName">
        /// Name of the provider (web service) or store.
        /// </param>
        /// <param name="frameworkManagement">
        /// The framework management object providing access to the root configuration.
        /// </param>
        /// <returns>
        /// Store service for the named store or provider.
        /// </returns>
        /// <exception cref="StoreNotFoundException">
        /// Thrown if no store service is found with the specified name.
        /// </exception>
        public static StoreService FindStoreService(string storeIdentifingName, IFrameworkManagement frameworkManagement)
        {
            // The sequence is enumerated again if the first match fails.
            IEnumerable<StoreService> stores = frameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(-1)).Cast<StoreService>();

            // First find store by provider (web service) name.
            // ReSharper disable once PossibleNullReferenceException
            StoreService storeService = stores.FirstOrDefault(st => st.FriendlyName.Equals(storeIdentifingName, StringComparison.OrdinalIgnoreCase));

            // If not found, try the user friendly name of the store.
            if (storeService == null)
            {
                // The features are fetched again rather than reusing the stores sequence. Both
                // lookups ignore case, and FirstOrDefault returns the first of any duplicate
                // names.
                storeService = frameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(-1)).Cast<StoreService>().FirstOrDefault(st => st.Name.Equals(storeIdentifingName, StringComparison.OrdinalIgnoreCase));
            }

            // A null result is never returned, so callers can assign the result without checking
            // it.
            if (storeService == null)
            {
                throw new StoreNotFoundException(storeIdentifingName);
            }

            return storeService;
        }
    }
}
