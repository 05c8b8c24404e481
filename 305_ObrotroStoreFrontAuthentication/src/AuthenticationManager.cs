/*
 * Finds authentication services and the store and web receiver services linked to them within one
 * site, and removes an authentication service's web application. Each lookup asks the framework
 * management for root-config-based features built by a factory scoped to a site id, casts them to
 * the expected model type, then matches them on the authentication service virtual path, ignoring
 * case. Removal works the other way: it finds the hosting web application instance by exact
 * virtual path and site id, then deletes it through the framework controller. The only state is
 * the framework management passed to the constructor.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

#endregion

namespace Obrotro.StoreFront.Authentication
{
    public class AuthenticationManager
    {
        /// <summary>
        /// Every query and deletion goes through this one object.
        /// </summary>
        private readonly IFrameworkManagement frameworkManagement;

        public AuthenticationManager(IFrameworkManagement frameworkManagement)
        {
            this.frameworkManagement = frameworkManagement;
        }

        public IEnumerable<StoreService> GetAuthenticationStoreServices(
          AuthenticationService authenticationService)
        {
            if (authenticationService == null)
                throw new ArgumentNullException(nameof(authenticationService));
            // The factory is built from the authentication service's site id, so store services in
            // other sites are never considered.
            IEnumerable<StoreService> source = frameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(authenticationService.SiteId)).Cast<StoreService>();
            // Cast and Where are lazy, so the cast and the path match run only when the caller
            // enumerates the result.
            return source.Where(storeService =>
            {
                string authenticationServiceVirtualPath = storeService.AuthenticationServiceVirtualPath;
                // Store services with no linked authentication service have a null path and are
                // skipped; otherwise "/Obrotro/Auth" matches "/obrotro/auth" because the
                // comparison ignores case.
                return authenticationServiceVirtualPath != null && authenticationServiceVirtualPath.Equals(authenticationService.VirtualPath, StringComparison.OrdinalIgnoreCase);
            });
        }

        public IEnumerable<WebReceiverService> GetAuthenticationWebReceiverServices(
          AuthenticationService authenticationService,
          IIISUtilities iisUtilities)
        {
            if (authenticationService == null)
                throw new ArgumentNullException(nameof(authenticationService));
            IEnumerable<WebReceiverService> source = frameworkManagement.GetRootConfigBasedFeatures(new WebReceiverServiceFactory(iisUtilities, authenticationService.SiteId)).Cast<WebReceiverService>();
            // This match calls Equals on the receiver's own path without a null check, and it runs
            // lazily like the store lookup.
            return source.Where(rcvrService => rcvrService.AuthenticationServiceVirtualPath.Equals(authenticationService.VirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        public void RemoveAuthenticationService(AuthenticationService authenticationService)
        {
            if (authenticationService == null)
                throw new ArgumentNullException(nameof(authenticationService));
            try
            {
                Trace.WriteLine(string.Format("AuthenticationBL::RemoveAuthenticationService: Removing Authentication Service. Virtual Path: {0}, SiteId: {1}", authenticationService.VirtualPath, authenticationService.SiteId));
                // GetRootWebApplicationInstance throws when no instance matches, so the pattern
                // test only skips deletion when the instance found does not implement
                // IFeatureInstance.
                if (GetRootWebApplicationInstance(authenticationService) is IFeatureInstance feature)
                {
                    Trace.WriteLine(string.Format("AuthenticationBL::RemoveAuthenticationService: Removing Authentication Service {0}", authenticationService));
                    frameworkManagement.FrameworkController.DeleteInstance(feature.Id, true);
                }
                Trace.WriteLine(string.Format("AuthenticationBL::RemoveAuthenticationService: Removed Authentication Service. Virtual Path: {0}, SiteId: {1}", authenticationService.VirtualPath, authenticationService.SiteId));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("AuthenticationBL::RemoveAuthenticationService: Failed to remove Authentication Service: Virtual Path: {0}. {1}", authenticationService.VirtualPath, ex));
                // A bare throw rethrows the original exception with its stack trace after the
                // failure is traced.
                throw;
            }
        }

        public AuthenticationService GetStoreAuthenticationService(StoreService storeService)
        {
            if (storeService == null)
                throw new ArgumentNullException(nameof(storeService));
            // A null or empty path returns null without querying; otherwise First throws
            // InvalidOperationException if the factory yields no service at that path.
            if (!string.IsNullOrEmpty(storeService.AuthenticationServiceVirtualPath))
                return (AuthenticationService)frameworkManagement.GetRootConfigBasedFeatures(new AuthenticationServiceFactory(storeService.SiteId) { VirtualPath = storeService.AuthenticationServiceVirtualPath }).First();
            return null;
        }

        public AuthenticationService GetWebReceiverAuthenticationService(
          WebReceiverService webReceiverService)
        {
            if (webReceiverService == null)
                throw new ArgumentNullException(nameof(webReceiverService));
            IEnumerable<AuthenticationService> source = frameworkManagement.GetRootConfigBasedFeatures(new AuthenticationServiceFactory(webReceiverService.SiteId)).Cast<AuthenticationService>();
            // Returns null when no service matches, including when the receiver's path is null,
            // because string.Equals with a null argument returns false.
            return source.FirstOrDefault(authService => authService.VirtualPath.Equals(webReceiverService.AuthenticationServiceVirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        protected IWebApplicationInstance GetRootWebApplicationInstance(
          IStoreFrontWebService service)
        {
            IWebApplicationInstance webApplicationInstance = frameworkManagement.FrameworkController.FeatureInstances.OfType<IWebApplicationInstance>().FirstOrDefault(webApp =>
            {
                // Unlike the other lookups, this match is ordinal and case-sensitive, so "/Auth"
                // does not find an instance registered as "/auth".
                if (webApp.VirtualPath.Equals(service.VirtualPath))
                    return webApp.SiteId == service.SiteId;
                return false;
            });
            // The message embeds the service's ToString text.
            if (webApplicationInstance == null)
                throw new WebApplicationNotFoundException(string.Format("Service '{0}' does not exist", service));
            return webApplicationInstance;
        }
    }
}
