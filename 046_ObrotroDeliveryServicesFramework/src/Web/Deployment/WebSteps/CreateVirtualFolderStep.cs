using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
    /// <summary>
    /// This step uses the IIISManager to attemp to create a virtual directory under a given application
    /// </summary>
    public class CreateVirtualFolderStep : DeploymentStep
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

        protected string PhysicalPath { get; set; }
        /// <summary>
        /// Initializes a new instances of this class
        /// </summary>
        /// <param name="siteId"> The identifier of the web site </param>
        /// <param name="virtualPath"> The virtual path of the web application to configure </param>
        /// <param name="iisManager">Valid IIISManager to make the IIS calls</param>
        public CreateVirtualFolderStep(long siteId, string virtualPath, IIISManager iisManager, 
                                        string virtualFolderPath, string physicalPath)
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

            if (string.IsNullOrEmpty( physicalPath))
            {
                throw new ArgumentOutOfRangeException("physicalPath");
            }

            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
            VirtualFolderPath = virtualFolderPath;
            PhysicalPath = physicalPath;
        }

        /// <summary>
        /// Fails before Execute if the application or site is missing, if the physical folder is
        /// absent, or if the virtual folder already exists. Execute relies on these checks and does
        /// not recheck the application for null.
        /// </summary>
        public override void CheckPrerequisites()
        {
            base.CheckPrerequisites();
            var webApp = IISManager.FindApplication(SiteId, VirtualPath);
            if (webApp == null)
            {
                Trace.WriteLine(
                    string.Format("There is no a web app at {0} {1}", SiteId, VirtualPath));
                throw new WebApplicationNotFoundException
                {
                    SiteId = SiteId,
                    VirtualPath = VirtualPath
                };
            }

            var webSite = IISManager.FindSite(SiteId);
            if (webSite == null)
            {
                Trace.WriteLine(
                    string.Format("There is no web site at site id: {0}", SiteId));
                throw new WebSiteNotFoundException { SiteId = SiteId };
            }

            if (!Directory.Exists(PhysicalPath))
            {
                Trace.WriteLine("The physical path does not exist : " + PhysicalPath);
                throw new DirectoryNotFoundException(PhysicalPath);
            }

            // Uses an exact, case-sensitive ordinal match, so a path that differs only in case is
            // not counted as a duplicate here.
            if (webApp.VirtualDirectories.Any(vd => vd.VirtualPath.Equals(VirtualFolderPath)))
            {
                throw new DirectoryAlreadyExistsException(VirtualFolderPath);
            }

        }

        /// <summary>
        /// Creates a virtual directory pointing at the physical path under the web application.
        /// </summary>
        /// <param name="propertyBag"> </param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            // This trace text names SetupWebApplicationStep, not this class.
            Trace.WriteLine("SetupWebApplicationStep:Install starts");

            var webApp = IISManager.FindApplication(SiteId, VirtualPath);
            IISManager.CreateVirtualDirectory(webApp, VirtualFolderPath, PhysicalPath);
        }

    }
}
