namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Web.IISInterfaces;

    /// <summary>
    /// Removes the specified site redirect
    /// </summary>
    public class ClearSiteRedirect : DeploymentStep
    {
        /// <summary>
        /// Gets or sets the IIS manager.
        /// </summary>
        /// <value>The IIS manager.</value>
        protected IIISManager IISManager { get; set; }
        
        /// <summary>
        /// Gets or sets the ID of site in which the IIS root web.config is located.
        /// </summary>
        protected long SiteId { get; set; }
        
        /// <summary>
        /// Gets or sets the virtual path.
        /// </summary>
        /// <value>The virtual path.</value>
        protected string VirtualPath { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ClearSiteRedirect"/> class.
        /// </summary>
        /// <param name="siteId">The site ID.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="iisManager">The IIS manager.</param>
        public ClearSiteRedirect(long siteId, string virtualPath, IIISManager iisManager)
        {
            // A null manager is rejected here so every later step can call it without checking.
            if (iisManager == null)
            {
                throw new ArgumentNullException("iisManager");
            }

            // The path is validated once at construction, so Execute never sees a malformed path.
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
            Trace.WriteLine("ClearSiteRedirect Starts");
            // No application at this path means there is nothing that could be redirected to it,
            // so the step does nothing.
            IWebApplication app = IISManager.FindApplication(SiteId, VirtualPath);
            
            if (app != null)
            {
                string siteRedirectUrl = IISManager.GetSiteRedirect(SiteId);
                Trace.WriteLine(string.Format("ClearSiteRedirect: [RedirectUrl : {0}][VirtualPath: {1}]", siteRedirectUrl, app.VirtualPath));
                // Only a redirect whose URL ends with this app's virtual path is cleared; a
                // redirect to anything else is left as it is. The match ignores case, so "/Portal"
                // also matches a URL ending in "/portal".
                if (siteRedirectUrl.EndsWith(app.VirtualPath, StringComparison.OrdinalIgnoreCase))
                {
                    Trace.WriteLine("Resetting SiteUrl");
                    // An empty string clears the site redirect rather than pointing it somewhere
                    // new.
                    IISManager.SetSiteRedirect(SiteId, string.Empty);
                }
            }

            Trace.WriteLine("ClearSiteRedirect Ends");
        }
    }
}
