using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Obrotro.StoreFront.ConfigurationManager.Deployment
{
    /// <summary>
    /// Adds a web application (the framework's web application feature) to an IIS site; the
    /// installers of the StoreFront web services derive from it and add their own properties.
    /// </summary>
    public class InstallWebApplicationBase : InstallBase
    {
        private string virtualPath;
        private string folder;
        private string appPoolName;
        private long siteId;
        private string eventSourceName;

        public InstallWebApplicationBase(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement, IIISUtilities iisUtilities)
            : base(management, certificateManagement, securityGroupManagement)
        {
            this.IISUtilities = iisUtilities;
        }

        protected IIISUtilities IISUtilities { get; private set; }

        public virtual IWebApplicationInstance Add(string virtualPath, string folder, string appPoolName, long siteId, string eventSource = null)
        {
            this.virtualPath = virtualPath;
            this.folder = folder;
            this.appPoolName = appPoolName;
            this.siteId = siteId;
            this.eventSourceName = eventSource ?? "WebApplication";
            try
            {
                var featureClass = FrameworkManagement.FrameworkController.GetClass(FeatureConstants.WebApplicationFeatureType);
                if (featureClass == null)
                {
                    throw new FeatureClassNotFoundException(FeatureConstants.WebApplicationFeatureType);
                }

                var instance = CreateInstance(featureClass, null, CreateProperties(), CreateReadOnly(), CreateParameters(), Guid.Empty) as IWebApplicationInstance;
                if (instance == null)
                {
                    throw new Exception("WebApplicationInstance could not be created.");
                }

                return instance;
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("InstallWebApplicationBase::Add: Failed to add WebApplicationInstance: {0}, {1}", virtualPath, e));
                throw;
            }
        }

        // The web application cmdlet's parameters.
        protected virtual Dictionary<string, string> CreateParameters()
        {
            var parameters = new Dictionary<string, string>
            {
                { "SiteId", this.siteId.ToString(CultureInfo.InvariantCulture) },
                { "VirtualPath", this.virtualPath },
                { "AppPool", this.appPoolName },
                { "EventSource", this.eventSourceName }
            };
            if (!string.IsNullOrEmpty(this.folder))
            {
                parameters.Add("Folder", this.folder);
            }

            return parameters;
        }

        protected virtual Dictionary<string, string> CreateReadOnly()
        {
            return new Dictionary<string, string>();
        }

        // The web application's properties, as the web application cmdlet writes them (EventSource first).
        protected virtual Dictionary<string, string> CreateProperties()
        {
            return new Dictionary<string, string>
            {
                { "EventSource", this.eventSourceName },
                { "SiteID", this.siteId.ToString(CultureInfo.InvariantCulture) },
                { "VirtualPath", this.virtualPath },
                { "Directory", this.folder },
                { "ApplicationPool", this.appPoolName },
                { "DefaultDocuments", string.Empty }
            };
        }
    }
}
