namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    
    /// <summary>
    /// Destroys /clients virtual directory
    /// </summary>
    internal class DestroyClientsFolderVirtualDirectoryStep : DeploymentStep
    {
        /// <summary>
        /// Gets or sets the IIS manager.
        /// </summary>
        /// <value>The IIS manager.</value>
        protected IIISManager IISManager { get; set; }

        /// <summary>
        /// Gets or sets the site id.
        /// </summary>
        /// <value>The site id.</value>
        protected long SiteId { get; set; }

        /// <summary>
        /// Gets or sets the parent web application virtual path.
        /// </summary>
        /// <value>The virtual path.</value>
        protected string VirtualPath { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DestroyClientsFolderVirtualDirectoryStep"/> class.
        /// </summary>
        /// <param name="siteId">The site ID.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="iisManager">The IIS manager.</param>
        public DestroyClientsFolderVirtualDirectoryStep(long siteId, string virtualPath, IIISManager iisManager)
        {
            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new MalformedVirtualPathException("virtualPath");
            }

            SiteId = siteId;
            VirtualPath = virtualPath;
            IISManager = iisManager;
        }

        /// <summary>
        /// Executes the Step
        /// </summary>
        /// <param name="propertyBag">The property bag.</param>
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine("DestroyClientsFolderVirtualDirectoryStep Starts");
            // A missing application is treated as already removed, so uninstall can run more than
            // once.
            IWebApplication app = IISManager.FindApplication(SiteId, VirtualPath);
            
            if (app != null)
            {
                // The name must match the "/clients" used when the directory was created, or this
                // removes nothing.
                IISManager.DestroyVirtualDirectory(app, "/clients");
            }

            Trace.WriteLine("DestroyClientsFolderVirtualDirectoryStep Ends");
        }
    }
}
