using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.StoreFront.ConfigurationManager.Interfaces
{
    /// <summary>
    /// The i IIS utilities.
    /// </summary>
    public interface IIISUtilities
    {
        /// <summary>
        /// Creates the stopped application pool.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The new application pool</returns>
        IAppPool CreateStoppedApplicationPool(string name);

        /// <summary>
        /// Creates the stopped application pool.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="periodicRestartTime">The Periodic Restart Time.</param>
        /// <param name="periodicRestartSchedule">The Periodic Restart Schedule.</param>
        /// <returns>The new application pool</returns>
        IAppPool CreateStoppedApplicationPool(string name,
            TimeSpan periodicRestartTime,
            TimeSpan[] periodicRestartSchedule);

        /// <summary>
        /// Creates the application pool.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The new application pool</returns>
        IAppPool CreateApplicationPool(string name);

        /// <summary>
        /// Starts the application pool.
        /// </summary>
        /// <param name="pool">The pool.</param>
        void StartApplicationPool(string pool);

        /// <summary>
        /// Finds the application pool.
        /// </summary>
        /// <param name="pool">The pool.</param>
        /// <returns>
        /// The application pool
        /// </returns>
        IAppPool FindAppPool(string pool);

        /// <summary>
        /// Stops the application pool.
        /// </summary>
        /// <param name="pool">The pool.</param>
        void StopApplicationPool(string pool);

        /// <summary>
        /// Verifies the virtual path is free.
        /// </summary>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="siteId">The site id.</param>
        void VerifyVirtualPathFree(string virtualPath, long siteId);

        /// <summary>
        /// Gets the suggested host base URI.
        /// </summary>
        /// <param name="siteId">The IIS site Id</param>
        /// <returns>The host base URI</returns>
        Uri GetSuggestedHostbaseUri(long siteId = 1);

        /// <summary>
        /// Sets the default IIS site.
        /// </summary>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="siteId">The site id.</param>
        void SetDefaultIISSite(string virtualPath, long siteId);

        /// <summary>
        /// Gets default IIS Site name.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <returns>The default IIS Site</returns>
        string GetDefaultIISSite(long siteId);

        /// <summary>
        /// Verifies the IIS site.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        void VerifyIISSite(long siteId);

        /// <summary>
        /// Gets default IIS site id.
        /// </summary>
        /// <returns>The default IIS Site Id</returns>
        long GetDefaultIISSiteId();

        /// <summary>
        /// Gets IIS sites info.
        /// </summary>
        /// <returns>List of IIS site information</returns>
        List<IWebSite> GetIISSitesInfo();
    }
}
