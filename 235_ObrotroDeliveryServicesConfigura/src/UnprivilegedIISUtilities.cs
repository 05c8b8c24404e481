// ReSharper disable once CheckNamespace
namespace Obrotro.DeliveryServices.ConfigurationApi.Provider
{
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides stubbed out methods for <see cref="IIISUtilities"/>.
    /// The majority of the methods in this class CALL NOT BE IMPLEMENTED. They will throw Not Implemented exceptions Do not use
    /// Due to the way in which the configuation api is hosted within a proxy, we run into issues when trying to access certain iss functionality
    /// </summary>
    public class UnprivilegedIISUtilities : IIISUtilities
    {
        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="name">The name of the application pool</param>
        /// <returns>Not applicable</returns>
        public IAppPool CreateStoppedApplicationPool(string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="name">The name of the application pool</param>
        /// <param name="periodicRestartTime">The interval of the restart</param>
        /// <param name="periodicRestartSchedule">Its restart schedules</param>
        /// <returns>Not applicable</returns>
        public IAppPool CreateStoppedApplicationPool(string name, TimeSpan periodicRestartTime, TimeSpan[] periodicRestartSchedule)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="name">The name of the application pool</param>
        /// <returns>Not applicable</returns>
        public IAppPool CreateApplicationPool(string name)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="pool">The location of the application pool to start</param>
        public void StartApplicationPool(string pool)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="pool">The location of the application pool to find</param>
        /// <returns>Not applicable</returns>
        public IAppPool FindAppPool(string pool)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="pool">The location of the application pool to stop</param>
        public void StopApplicationPool(string pool)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="virtualPath">The vitrual path location to verify</param>
        /// <param name="siteId">The site id to verify</param>
        public void VerifyVirtualPathFree(string virtualPath, long siteId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="siteId">The site Id to verify</param>
        /// <returns>Not applicable</returns>
        public Uri GetSuggestedHostbaseUri(long siteId = 1L)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="virtualPath">The location of the path to set</param>
        /// <param name="siteId">The site id</param>
        public void SetDefaultIISSite(string virtualPath, long siteId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns an empty string as we can't use this method and this method is currently only used for hosting from a command line
        /// </summary>
        /// <param name="siteId">The site id to retrive</param>
        /// <returns>Empty string only</returns>
        public string GetDefaultIISSite(long siteId)
        {
            // Returns an empty string instead of throwing, so callers that ask for the site name
            // keep working; they must accept an empty value.
            return string.Empty;
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="siteId">The site id to verify</param>
        public void VerifyIISSite(long siteId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <returns>Not applicable</returns>
        public long GetDefaultIISSiteId()
        {
            // Throws, so callers must not ask this helper for the default site id.
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <returns>Not applicable</returns>
        public List<IWebSite> GetIISSitesInfo()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method cannot be implemented in a privilaged call
        /// </summary>
        /// <param name="siteId">The site id of the requested path</param>
        /// <returns>Not applicable</returns>
        public string GetCloudApplicationPoolName(long siteId)
        {
            throw new NotImplementedException();
        }
    }
}
