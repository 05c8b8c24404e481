/*
 * Reads and edits store-related configuration objects through the injected framework-management
 * object. Each lookup builds a factory for the site, sometimes narrowed to a virtual path, passes
 * it to GetRootConfigBasedFeatures and casts what comes back. The endpoint methods change the
 * passed StoreService's Routing.ExternalEndpoints list in place. Because they remove both receiver
 * endpoint ids before adding, repeated calls leave at most one endpoint per id. Locked-down setup
 * sets store flags, then hands the roaming account changes to RoamingManagement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.WebServices;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Roaming;
using Obrotro.StoreFrontConfiguration;

namespace Obrotro.StoreFront.Stores
{
    public class StoreManagement
    {
        private readonly IFrameworkManagement frameworkManagement;
        /// <summary>
        /// Serves as both the id and the capability name of the receiver page endpoint. Its URL
        /// joins the site host base URL, the receiver virtual path and this suffix.
        /// </summary>
        private const string X1EndpointId = "WebUI";
        private const string X1EndpointSuffix = "receiver.html";

        /// <summary>
        /// Id and capability of the login endpoint, which is added only for stores that are not
        /// anonymous.
        /// </summary>
        private const string X1AuthEndpointId = "WebUIAuthentication";
        private const string X1AuthEndpointSuffix = "/ObneZo/Login";

        /// <summary>
        /// Subscription factory name used while the store is locked down; otherwise the installer's
        /// local storage factory name is restored.
        /// </summary>
        private const string lockedDownSubscriptionsManagerFactoryFactory = "lockedDownSubscriptionsManagerFactoryFactory";

        public StoreManagement(IFrameworkManagement frameworkManagement)
        {
            this.frameworkManagement = frameworkManagement;
        }

        public AuthenticationService GetStoreAuthenticationService(StoreService storeService)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

			string authServiceVirtualPath = storeService.AuthenticationServiceVirtualPath;

			// A null or empty path returns null without querying the configuration.
			if(!string.IsNullOrEmpty(authServiceVirtualPath))
			{
				AuthenticationServiceFactory authenticationServiceFactory = new AuthenticationServiceFactory(storeService.SiteId) {VirtualPath = authServiceVirtualPath};
				// FirstOrDefault yields null when the factory finds nothing, and Cast throws if a
				// returned feature is not an AuthenticationService.
				AuthenticationService authenticationService = (frameworkManagement.GetRootConfigBasedFeatures(authenticationServiceFactory)).Cast<AuthenticationService>().FirstOrDefault();
				return authenticationService;
            }
            return null;
        }
		
		public IEnumerable<WebReceiverService> GetStoreWebReceiverServices(StoreService storeService, IIISUtilities iisUtilities)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

            IEnumerable<WebReceiverService> webReceivers = frameworkManagement.GetRootConfigBasedFeatures(new WebReceiverServiceFactory(iisUtilities, storeService.SiteId)).Cast<WebReceiverService>();
            // The filter runs lazily on each enumeration and compares paths case-insensitively, so
            // a receiver pointing at "/App/Store" matches a store at "/app/store".
            return webReceivers.Where(webReceiverService => webReceiverService.StoreServiceVirtualPath.Equals(storeService.VirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        public StoreService GetReceiverStoreService(WebReceiverService webReceiverService)
        {
            if (webReceiverService == null)
            {
                throw new ArgumentNullException("webReceiverService");
            }


            // If there's a store service virtual path associated with the web receiver, get the corresponding store service object,
            if (!string.IsNullOrEmpty(webReceiverService.StoreServiceVirtualPath))
            {
                StoreServiceFactory configBasedFeatureFactory = new StoreServiceFactory(webReceiverService.SiteId) { VirtualPath = webReceiverService.StoreServiceVirtualPath};
                // First throws InvalidOperationException when no store exists at that path, unlike
                // the authentication lookup, which returns null.
                StoreService storeService = (StoreService)frameworkManagement.GetRootConfigBasedFeatures(configBasedFeatureFactory).First();
                return storeService;
            }
            Trace.WriteLine(string.Format("WebReceiverBL::GetReceiverStoreService: No Store service found for: {0}", webReceiverService));
            return null;
        }

        public void SetReceiverEndpoints(StoreService storeService, WebReceiverService webReceiverService)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }
            if (webReceiverService == null)
            {
                throw new ArgumentNullException("webReceiverService");
            }


            Trace.WriteLine(string.Format("WebReceiverBL::SetReceiverEndpoints: Store service: {0}, Receiver: {1}", storeService, webReceiverService));

            // First remove existing 1.0 endpoints
            storeService.Routing.ExternalEndpoints.RemoveAll(ep => ep.Id.Equals(X1EndpointId) || ep.Id.Equals(X1AuthEndpointId));

            // Now add corresponding 1.0 endpoints.
            Uri x1EndpointUrl = new Uri(HostUtilities.JoinUrlFragments(frameworkManagement.GetSite(storeService.SiteId).HostbaseUrl.AbsoluteUri, webReceiverService.VirtualPath, X1EndpointSuffix));
            ExternalEndpoint x1Endpoint = new ExternalEndpoint { Id = X1EndpointId, Url = x1EndpointUrl };
            x1Endpoint.Capabilities.Add(X1EndpointId);
            storeService.Routing.ExternalEndpoints.Add(x1Endpoint);

            // Anonymous stores get only the receiver endpoint. Since both ids were removed above,
            // re-running this after a store becomes anonymous drops a stale login endpoint.
            if (!storeService.Service.Anonymous)
            {
                Trace.WriteLine("WebReceiverBL::SetReceiverEndpoints: Setting authentication endpoint");
                Uri x1AuthUrl = new Uri(HostUtilities.JoinUrlFragments(frameworkManagement.GetSite(storeService.SiteId).HostbaseUrl.AbsoluteUri, webReceiverService.VirtualPath, X1AuthEndpointSuffix));
                ExternalEndpoint x1AuthEndpoint = new ExternalEndpoint { Id = X1AuthEndpointId, Url = x1AuthUrl };
                x1AuthEndpoint.Capabilities.Add(X1AuthEndpointId);
                storeService.Routing.ExternalEndpoints.Add(x1AuthEndpoint);
            }
        }

        /// <summary>
        /// Removes the same two endpoint ids as SetReceiverEndpoints without adding any, leaving
        /// other external endpoints untouched.
        /// </summary>
        public void ClearReceiverEndpoints(StoreService storeService)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

            Trace.WriteLine(string.Format("WebReceiverBL::ClearReceiverEndpoints: Store service: {0}", storeService));

            // First remove existing 1.0 endpoints
            storeService.Routing.ExternalEndpoints.RemoveAll(ep => ep.Id.Equals(X1EndpointId) || ep.Id.Equals(X1AuthEndpointId));
        }

		/// <summary>
		/// No null check is made, so a null receiver fails with NullReferenceException when SiteId
		/// is read.
		/// </summary>
		public List<StoreService> GetStoresUsingReceiverForUnifiedExperience(WebReceiverService webReceiver)
		{
			IEnumerable<StoreService> storeServices = frameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(webReceiver.SiteId)).Cast<StoreService>();
			// Uses a lowercase substring match on each endpoint's path and query. A receiver at
			// "/Web" therefore matches "/web/receiver.html" and also any longer path containing
			// "/web", such as "/website/x".
			List<StoreService> receiverStoreServices = storeServices.Where(store => store.Routing.ExternalEndpoints.Exists(ep => ep.Url.PathAndQuery.ToLower().Contains(webReceiver.VirtualPath.ToLower()))).ToList();

			return receiverStoreServices;
		}

        public void ConfigureLockedDownStore(StoreService storeService, RoamingService roamingService, bool lockedDownStore)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }
            if (roamingService == null)
            {
                throw new ArgumentNullException("roamingService");
            }

            // The flags are set before the roaming step because that step receives this same store
            // object.
            storeService.Service.LockedDown = lockedDownStore;
         
            storeService.Subscription.FactoryName = (lockedDownStore ? lockedDownSubscriptionsManagerFactoryFactory : StoreServiceInstaller.LocalStorageFactory);

            // A new RoamingManagement is built per call over the shared framework management, so
            // no roaming state is kept on this class.
            RoamingManagement roamingManagement = new RoamingManagement(frameworkManagement);
            roamingManagement.ConfigureLockedDownStoreAccount(storeService, roamingService, lockedDownStore);
        }


    }
}
