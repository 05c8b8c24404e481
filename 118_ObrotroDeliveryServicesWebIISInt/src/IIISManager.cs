using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    /// <summary>
    /// Abstraction over the server's configuration; Sites and ApplicationPools hold what the last
    /// Reload read.
    /// </summary>
    public interface IIISManager
    {
        /// <summary>
        /// Rebuilds the cached sites and pools; Create in IisManagerFactory calls this before
        /// returning a manager.
        /// </summary>
        void Reload();

        string GetDefaultFilePath(IWebSite site, string virtualPath);
        IWebApplication CreateApplication(IWebSite site, string virtualPath, string folderPath);
        void DestroyApplication(IWebApplication application);

        /// <summary>
        /// Creates a pool under the given name that runs as the given account.
        /// </summary>
        IAppPool CreateAppPool(string appPoolName, string ntAccountName, string password);

        /// <summary>
        /// Set the application to use the provided pool.
        /// Calling this with a NULL pool will revert the application back to default behaviour (default is the
        /// applicationPools\applicationPoolDefaults section for application created at the root).
        /// </summary>
        /// <param name="application">Application for which the pool should be set</param>
        /// <param name="pool">Pool which the application should be run in</param>
        void SetApplicationPool(IWebApplication application, IAppPool pool);
        /// <summary>
        /// Sets a pool's periodic restart interval and the fixed times of day for restarts.
        /// </summary>
        void SetApplicationPoolRestartProperties(IAppPool pool, TimeSpan periodicRestartTime, TimeSpan[] periodicRestartSchedule);

        /// <summary>
        /// Start the specified application pool.
        /// Method exception is used to communicate:
        /// a) throws an ArgumentException to communicate that the provided pool doesn't exist
        /// b) throws an IISManagerException to communicate all other failures
        /// </summary>
        /// <param name="pool">Name of the pool to be started</param>
        void StartApplicationPool(string pool);

        /// <summary>
        /// Stop the specified application pool.
        /// Method exception is used to communicate:
        /// a) throws an ArgumentException to communicate that the provided pool doesn't exist
        /// b) throws an IISManagerException to communicate all other failures
        /// </summary>
        /// <param name="pool">Name of the pool to be stopped</param>
        void StopApplicationPool(string pool);

        /// <summary>
        /// Maps virtualPath under webApp to diskPath.
        /// </summary>
        IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, string virtualPath, string diskPath);
        void DestroyVirtualDirectory(IWebApplication webApp, string virtualPath);

        void SetAspNetWildcardMapping(IWebApplication application);
        IList<IWebSite> Sites { get; }
        IList<IAppPool> ApplicationPools { get; }

        IWebSite FindSite(long siteId);
        /// <summary>
        /// Finds an application by site id and virtual path; see the base implementation for its
        /// null and format rules.
        /// </summary>
        IWebApplication FindApplication(long siteId, string virtualPath);
        IAppPool FindAppPool(string appPoolName);

        /// <summary>
        /// True when the path is not yet used under the given site.
        /// </summary>
        bool CheckIfVirtualPathIsFree(long siteId, string virtualPath);
        bool GetAspNetEnabled();

        /// <summary>
        /// Removes configuration location entries for the listed paths of the site.
        /// </summary>
        void RemoveLocationPaths(IWebSite webSite, IList<string> paths);
        void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath);

        void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder,
            string applicationVirtualPath);

        /// <summary>
        /// Reads and writes the redirect destination configured for a site.
        /// </summary>
        string GetSiteRedirect(long siteId);
        void SetSiteRedirect(long siteId, string destination);
    }
}
