namespace Obrotro.StoreFront.ConfigurationManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Framework.Web.Deployment;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
    using Obrotro.DeliveryServices.Framework.Web.Helpers;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.ConfigurationManager.Properties;

    public class IISUtilities : IIISUtilities
    {
        /// <summary>
        /// The placeholder is filled with the pool name, for example "Store" becomes "IIS
        /// APPPOOL\Store", the virtual account of that pool.
        /// </summary>
        private const string IISApppoolPrefix = @"IIS APPPOOL\{0}";

        private readonly IIISManager iisManager;

        //keepes list of app pools created in current context, so we dont recreate unnecessasry appools while upgrading several features
        private static Dictionary<string, IAppPool> createdAppPoolsCache = new Dictionary<string, IAppPool>(); 

        /// <summary>
        /// Initializes a new instance of the <see cref="IISUtilities"/> class.
        /// </summary>
        ///
        /// <exception cref="Exception">
        /// Thrown when there is no administrative access to IIS
        /// </exception>
        public IISUtilities()
        {
            try
            {
                this.iisManager = IisManagerFactory.Create();
            }
            catch (UnauthorizedAccessException e)
            {
                // Only an access denial is turned into the no-admin message. Other failures from
                // the factory propagate unchanged.
                throw new Exception(string.Format(Resources.NoAdminAccess, e));
            }
        }

        /// <inheritdoc />
        /// <exception cref="UnauthorizedAccessException">
        /// Thrown when the operation is not allowed by the operating system for the specified file, directory or drive.
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">
        /// Thrown when one or more required arguments are null.
        /// </exception>
        public IAppPool CreateStoppedApplicationPool(string name)
        {

            // On cloud servers pools are cached by name for the whole process, because the
            // dictionary is static, so repeated calls return the same object and do not stop it
            // again.
            if (ServerInfo.LocalServer.IsCloudServer)
            {
                IAppPool cashedAppPool;
                // The dictionary lookup throws on a null name before CreateApplicationPool can
                // reject it.
                if (!createdAppPoolsCache.TryGetValue(name, out cashedAppPool))
                {
                    // Create the pool and then stop it until we are done with configuration
                    cashedAppPool = CreateApplicationPool(name);
                    createdAppPoolsCache[name] = cashedAppPool;
                    // The pool is stopped by the name IIS returned, which is not necessarily the
                    // name passed in.
                    this.iisManager.StopApplicationPool(cashedAppPool.Name);
                }

                return cashedAppPool;
            }
            
            var appPool = this.CreateApplicationPool(name);
            // An existing pool is reused by CreateApplicationPool, so this can stop a pool that
            // was already running.
            this.iisManager.StopApplicationPool(appPool.Name);
            return appPool;

        }

        /// <inheritdoc />
        /// <exception cref="UnauthorizedAccessException">
        /// Thrown when the operation is not allowed by the operating system for the specified file, directory or drive.
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">
        /// Thrown when one or more required arguments are null.
        /// </exception>
        public IAppPool CreateStoppedApplicationPool(
            string name,
            TimeSpan periodicRestartTime,
            TimeSpan[] periodicRestartSchedule)
        {
            var appPool = this.CreateStoppedApplicationPool(name);

            // Restart properties are applied while the pool is still stopped.
            this.iisManager.SetApplicationPoolRestartProperties(appPool, periodicRestartTime, periodicRestartSchedule);

            return appPool;
        }

        /// <summary>
        /// Create an application pool based on a name
        /// </summary>
        /// <param name="name">
        /// The application pool name
        /// </param>
        /// <returns>
        /// The IAppPool of the created application pool
        /// </returns>
        /// <exception cref="UnauthorizedAccessException">
        /// Thrown when the operation is not allowed by the operating system for the specified file, directory or drive.
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">
        /// Thrown when one or more required arguments are null.
        /// </exception>
        public IAppPool CreateApplicationPool(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Looking the pool up first makes creation idempotent. An existing pool keeps its
            // current identity.
            var appPool = this.iisManager.FindAppPool(name);

            if (appPool == null)
            {
                appPool = this.iisManager.CreateAppPool(name, string.Format(IISApppoolPrefix, name), null);
            }

            if (appPool.IsAppPoolIdentity())
            {
                // This runs for both new and existing pools that use the pool identity, so every
                // call restarts the helper service.
                WebDeploymentExtensions.RestartApplicationHostHelperService();
            }

            return appPool;
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException">
        /// Thrown when one or more required arguments are null.
        /// </exception>
        public void StartApplicationPool(string pool)
        {
            if (string.IsNullOrEmpty(pool))
            {
                throw new ArgumentNullException("pool");
            }

            this.iisManager.StartApplicationPool(pool);
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException">
        /// Thrown when one or more required arguments are null.
        /// </exception>
        public IAppPool FindAppPool(string pool)
        {
            if (string.IsNullOrEmpty(pool))
            {
                throw new ArgumentNullException("pool");
            }

            return this.iisManager.FindAppPool(pool);
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException">
        /// Thrown when one or more required arguments are null.
        /// </exception>
        public void StopApplicationPool(string pool)
        {
            if (string.IsNullOrEmpty(pool))
            {
                throw new ArgumentNullException("pool");
            }

            // Does it matter if the pool is not found? The framework will not be functional if it isn't found,
            // so I don't think so
            this.iisManager.StopApplicationPool(pool);
        }

        /// <inheritdoc />
        /// <exception cref="WebApplicationAlreadyExists">
        /// Thrown when the provided virtual path already exists under the provided webApplicationId
        /// </exception>
        public void VerifyVirtualPathFree(string virtualPath, long siteId)
        {
            this.VerifyIISSite(siteId);
            //This also checks the VirtualPath against the root web application when the string is './'
            var free = this.iisManager.CheckIfVirtualPathIsFree(siteId, virtualPath);
            if (!free)
            {
                throw new WebApplicationAlreadyExists { SiteId = siteId, VirtualPath = virtualPath };
            }
        }

        /// <inheritdoc />
        /// <exception cref="WebSiteNotFoundException">
        /// Thrown when the web application ID provided does not exist
        /// </exception>
        public void VerifyIISSite(long siteId)
        {
            // IIS is reloaded so that sites added outside this process since construction are
            // found.
            this.iisManager.Reload();
            if (this.iisManager.FindSite(siteId) == null)
            {
                throw new WebSiteNotFoundException(string.Format(Resources.IISWebsiteNotFound, siteId))
                { SiteId = siteId };
            }
        }

        /// <inheritdoc />
        /// <exception cref="InvalidOperationException">
        /// Thrown when the requested operation is invalid.
        /// </exception>
        public Uri GetSuggestedHostbaseUri(long siteId = 1)
        {
            // Site 1 is the default when no site ID is given.
            return HostbaseUtilities.GetSuggestedHostbaseUri(this.iisManager, siteId);
        }

        /// <inheritdoc />
        public void SetDefaultIISSite(string virtualPath, long siteId)
        {
            this.iisManager.SetSiteRedirect(siteId, virtualPath);
        }

        /// <inheritdoc />
        public string GetDefaultIISSite(long siteId)
        {
            return this.iisManager.GetSiteRedirect(siteId);
        }

        /// <inheritdoc/>
        /// <exception cref="WebSiteNotFoundException">
        /// Thrown when the site Id cannot be retrieved
        /// </exception>
        public long GetDefaultIISSiteId()
        {
            // The lowest IIS site ID counts as the default, independent of the site registrations
            // kept by the framework.
            var site = this.iisManager.Sites.OrderBy(site1 => site1.Id).FirstOrDefault();
            if (site != null)
            {
                return site.Id;
            }

            throw new WebSiteNotFoundException(Resources.NoIISSites);
        }

        /// <inheritdoc/>
        public List<IWebSite> GetIISSitesInfo()
        {
            // IIS is reloaded so the list reflects changes made since the manager was created.
            this.iisManager.Reload();
            return this.iisManager.Sites.ToList();
        }
    }
}
