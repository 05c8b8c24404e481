/*
 * Deploys and retracts an IIS web application as a feature instance, keeping its settings (site
 * ID, virtual path, install directory, friendly name) as strings in the instance's Data
 * dictionary. Deploy validates the input data, checks that ASP.NET is enabled in IIS, and resolves
 * the install directory and default documents. It then hands everything to a
 * WebApplicationDeployer whose step list comes from the overridable GetDeploymentSteps. Retract
 * rebuilds a deployer from the stored site, virtual path and Path and runs GetRetractSteps.
 * Failures inside either operation are traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.Framework.Web.Feature.Web
{
    public class WebApplicationInstance : ConfigurableFeatureInstanceBase, IWebApplicationInstance
    {
        public WebApplicationInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        { }

        /// <summary>
        /// Stored as text in Data under SiteIDKey and parsed on every read, so stored text that is
        /// not an integer makes the getter throw.
        /// </summary>
        public long SiteId
        {
            get { return long.Parse(Data[WebApplicationConstants.SiteIDKey]); }
            set { Data[WebApplicationConstants.SiteIDKey] = value.ToString(); }
        }

        #region IWebApplicationInstance Members

        public string VirtualPath
        {
            get { return Data[WebApplicationConstants.VirtualPathKey]; }
            set { Data[WebApplicationConstants.VirtualPathKey] = value; }
        }

        public string InstallPath
        {
            // Passes GetInstallPath as the source for the Directory entry, so the path can come
            // from IIS when no directory is stored.
            get { return Data.GetOrCreate(WebApplicationConstants.DirectoryKey, GetInstallPath); }
        }

        public string ServiceFriendlyName
        {
            get { return Data.GetOrDefault("Friendly Name", ""); }
            private set { Data["Friendly Name"] = value; }
        }

        public string ServiceRef
        {
            // Builds an identifier from site and path: SiteId 1 with VirtualPath "/shop/api" gives
            // "1__shop_api", because the leading slash becomes an underscore next to the
            // separating one.
            get { return string.Format("{0}_{1}", SiteId, VirtualPath.Replace('/', '_')); }
        }

        const string HostBaseUrlKey = "HostBaseUrl";

        public string ServiceBaseUrl
        {
            get
            {
                // The base URL comes from the framework-wide HostBaseUrl property, not from this
                // instance's data, and the virtual path is appended to it.
                string frameworkHost = FrameworkController.GetFrameworkProperty(HostBaseUrlKey);
                return HostnameUtilities.UrlCombine(frameworkHost, this.VirtualPath);
            }
        }

        #endregion


        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            Dictionary<string, string> instanceData = data.InstanceData;

            // SiteID and VirtualPath are checked before the try block, so a missing key
            // (ArgumentOutOfRangeException) or a badly formed path is thrown without the trace
            // written in the catch.
            CheckContainsKey(instanceData, "SiteID");
            // Writing SiteId and VirtualPath into Data here must come first, because
            // GetInstallPath, the fallback for the install directory below, reads both properties.
            this.SiteId = long.Parse(instanceData["SiteID"]);

            CheckContainsKey(instanceData, WebApplicationConstants.VirtualPathKey);
            this.VirtualPath = instanceData[WebApplicationConstants.VirtualPathKey];

            if (!this.VirtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("VirtualPath");
            }

            try
            {
                IIISManager iisManager = IisManagerFactory.Create();
                if (!iisManager.GetAspNetEnabled())
                {
                    throw new AspNetNotAvailableException();
                }

                string eventSource = instanceData.GetOrDefault(WebApplicationConstants.EventSourceKey);
                string appPool = instanceData.GetOrDefault(WebApplicationConstants.AppPoolKey);

                Tenant.Site currentSite = FrameworkController.GetSite(this.SiteId);

                // Null when the controller returns no site for this ID; the deployer then receives
                // no host base URL.
                string hostBaseUrl = currentSite?.HostbaseUrl.AbsoluteUri;

                string installDir = instanceData.GetOrDefault(WebApplicationConstants.DirectoryKey) ?? GetInstallPath();
                // Whether it comes from the data or from IIS, the directory must be a full local
                // path, or deployment stops before any step runs.
                if (installDir.IsFullLocalPath() == false)
                {
                    throw new ArgumentOutOfRangeException(WebApplicationConstants.DirectoryKey, installDir, string.Empty);
                }

                string defaultDocumentsString = instanceData.GetOrDefault(WebApplicationConstants.DefaultDocumentsKey);
                // Comma-separated and split without trimming: "index.html, default.aspx" yields
                // "index.html" and " default.aspx". Missing or empty text passes null, not an
                // empty array.
                string[] documents = string.IsNullOrEmpty(defaultDocumentsString) ? null : defaultDocumentsString.Split(',');

                FeatureClass webApplicationFeatureClass = FrameworkController.GetClass(ClassType);
                WebApplicationDeployer deployer = new WebApplicationDeployer(webApplicationFeatureClass, iisManager, SiteId, VirtualPath, installDir, appPool, eventSource, hostBaseUrl, documents);
                List<DeploymentStep> deploymentSteps = GetDeploymentSteps(deployer);
                // Steps must be assigned before Execute; subclasses choose them through
                // GetDeploymentSteps.
                deployer.Steps = deploymentSteps;
                deployer.Execute();

                // These settings are written only after Execute returns, so a failed deployment
                // leaves Path, ConfigLocation and IsDeployed unchanged.
                this.Path = installDir;
                this.ConfigLocation = System.IO.Path.Combine(installDir, WebApplicationConstants.WebConfigFile);
                this.ConfigTypeName = FeatureConfigurationType.WebApplication.ToString();
                this.IsDeployed = true;

            }
            catch (Exception ex)
            {
                Trace.WriteLine("WebApplicationInstance:Deploy failed due to exception: " + ex);
                throw; //throw intended for caller to handle
            }
        }

        public override void Retract(bool isUpgrade)
        {
            try
            {
                Trace.WriteLine("WebApplicationInstance:Retract called.");
                IIISManager iisManager = IisManagerFactory.Create();

                FeatureClass classInstance = FrameworkController.GetClass(this.ClassType);
                // This constructor takes the instance itself and the Path saved by Deploy, instead
                // of install data supplied by the caller.
                WebApplicationDeployer deployer = new WebApplicationDeployer(classInstance, this, iisManager, this.SiteId, this.VirtualPath, this.Path);

                List<DeploymentStep> retractSteps = this.GetRetractSteps(deployer);
                deployer.Steps = retractSteps;
                deployer.Execute();

                // IsDeployed is cleared only if every retract step ran without throwing.
                this.IsDeployed = false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("WebApplicationInstance:Retract failed due to exception: " + ex);
                throw; //throw intended for caller to handle
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public virtual List<DeploymentStep> GetDeploymentSteps(WebApplicationDeployer deployer)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            return deployer.GetDefaultDeploymentSteps();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public virtual List<DeploymentStep> GetRetractSteps(WebApplicationDeployer deployer)
        {
            if (deployer == null)
            {
                throw new ArgumentNullException("deployer");
            }

            return deployer.GetDefaultRetractSteps();
        }

        /// <summary>
        /// Show InstallPath for the application
        /// </summary>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "false positive")]
        private string GetInstallPath()
        {
            IIISManager iisManager = IisManagerFactory.Create();
            IWebSite baseSite = iisManager.FindSite(this.SiteId);

            // Asks IIS for the default file path of the virtual path within the site, then
            // normalises it with Path.GetFullPath, which also turns a relative result into an
            // absolute one based on the current directory.
            string path = iisManager.GetDefaultFilePath(baseSite, VirtualPath);

            return System.IO.Path.GetFullPath(path);
        }

        /// <summary>
        /// Throws ArgumentNullException for null data and ArgumentOutOfRangeException when the key
        /// is absent; the value itself is not checked.
        /// </summary>
        private static void CheckContainsKey(IDictionary<string, string> data, string key)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (!data.ContainsKey(key))
            {
                throw new ArgumentOutOfRangeException("key");
            }
        }

    }
}
