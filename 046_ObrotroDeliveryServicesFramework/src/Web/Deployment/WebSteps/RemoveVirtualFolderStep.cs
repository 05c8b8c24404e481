using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// This step removes a virtual directory from a web application in IIS
    /// </summary>
    public class RemoveVirtualFolderStep : DeploymentStep
    {
        /// <summary>
        /// The IIS manager to use to interact with the .NET IIS7+ PowerShell module
        /// </summary>
        protected IIISManager IISManager { get; set; }

        /// <summary>
        /// The id of the IIS site to use - not the name.
        /// </summary>
        protected long SiteId { get; set; }

        protected string VirtualPath { get; set; }

        protected string VirtualFolderPath { get; set; }

        /// <summary>
        /// Initializes a new instances of this class
        /// </summary>
        /// <param name="siteId"> The identifier of the web site </param>
        /// <param name="virtualPath"> The virtual path of the web application to configure </param>
        /// <param name="iisManager">Valid IIISManager to make the IIS calls</param>
        public RemoveVirtualFolderStep(long siteId, string virtualPath, IIISManager iisManager, string virtualFolderPath)
        {
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("virtualPath");
            }

            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            if (!virtualFolderPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("virtualFolderPath");
            }

            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            VirtualFolderPath = virtualFolderPath;
        }

        /// <summary>
        /// Removes the virtual directory from the web application, if the web application exists.
        /// </summary>
        /// <param name="propertyBag"> </param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("RemoveVirtualFolderStep:Execute starts");

            var webApp = IISManager.FindApplication(SiteId, VirtualPath);
            if (webApp == null)
            {
                Trace.WriteLine(string.Format("No web app found at SiteId: {0}, VirtualPath: {1}", SiteId, VirtualPath));
                return;
            }
            IISManager.DestroyVirtualDirectory(webApp, VirtualFolderPath);
        }
        
    }
}
