using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment
{
    /// <summary>
    /// This class is used for web feature deployment
    /// </summary>
    public class WebFeatureDeployer : FeatureDeployment
    {
        /// <summary>
        /// Passed to SetIISAuthFlagsStep when deploying.
        /// </summary>
        private readonly Guid tennantId;
        private const string RelativeMergeFilePath = @"admin\web.merge.config";
        private const string RelativeXsltMergeFilePath = @"admin\web.merge.xslt.config";
        private const string RelativeUnmergeFilePath = @"admin\web.unmerge.config";
        private const string RelativeXsltUnmergeFilePath = @"admin\web.unmerge.xslt.config";
        /// <summary>
        /// Initialize an instance of this class
        /// </summary>
        /// <param name="featureClass"> The deploying feature's information </param>
        /// <param name="siteId"> The deploying web site identifier </param>
        /// <param name="virtualPath"> The deploying web application virtual path </param>
        /// <param name="path"> The file path for the web application </param>
        public WebFeatureDeployer(FeatureClass featureClass, long siteId, string virtualPath, string path, Guid tennantId)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            //quickly look for bad virtual path.
            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentNullException("virtualPath");
            }

            FeatureClass = featureClass;
            SiteId = siteId;
            VirtualPath = virtualPath;
            InstallPath = path;
            this.tennantId = tennantId;

            // Always creates its own manager from the factory, so none can be injected for this
            // class.
            IisManager = IisManagerFactory.Create();
        }

        #region PROPERTIES
        /// <summary>
        /// Get or set the install path of the web application to be deployed 
        /// </summary>
        public string InstallPath { get; protected set; }

        /// <summary>
        /// Get or set site id of the web application to be deployed
        /// </summary>
        public long SiteId { get; protected set; }

        /// <summary>
        /// Get or set virtual path of the web application to be deployed
        /// </summary>
        public string VirtualPath { get; protected set; }

        /// <summary>
        /// Get or set the deploying feature's information 
        /// </summary>
        public FeatureClass FeatureClass { get; protected set; }

        public IIISManager IisManager { get; protected set; }

        /// <summary>
        /// Get or set the deployment web application
        /// </summary>
        public IWebApplication WebApplication { get; protected set; }
        #endregion

        #region METHODS
        /// <summary>
        /// Gets the default deployment steps for web feature assembly merge
        /// </summary>
        /// <returns> The list of the default deployment step </returns>
        public List<DeploymentStep> GetDefaultDeploymentSteps()
        {
            // Checks that the site and application exist while the list is built and throws at
            // once if either is missing. WebApplication is cached for later use.
            var webSite = IisManager.FindSite(SiteId);
            if (webSite == null)
            {
                Trace.WriteLine(
                    string.Format("There is no web site at site id: {0}", SiteId));
                throw new WebSiteNotFoundException { SiteId = SiteId };
            }

            WebApplication = IisManager.FindApplication(SiteId, VirtualPath);
            if (WebApplication == null)
            {
                Trace.WriteLine(
                    string.Format("There is no a web app at SiteID: {0}, VirtualPath: {1}", SiteId, VirtualPath));
                throw new WebApplicationNotFoundException
                          {
                              SiteId = SiteId,
                              VirtualPath = VirtualPath
                          };
            }

            var deploymentSteps = new List<DeploymentStep>
                {
                    new CopyTemplateFilesStep(
                        FeatureClass.DirectoryPath, FeatureClass.TemplateFiles,
                        WebApplication.Folder),
                    new SetIISAuthFlagsStep(SiteId, VirtualPath, IisManager,FeatureClass,tennantId)
                };

            var webConfig = Path.Combine(
                WebApplication.Folder,
                "web.config");

            var mergeFilePath = Path.Combine(FeatureClass.DirectoryPath, RelativeMergeFilePath);
            var xsltMergeFilePath = Path.Combine(FeatureClass.DirectoryPath, RelativeXsltMergeFilePath);

            // The plain merge file wins when both exist, and the XSLT file is used only as a
            // fallback. With neither present, no merge step is added.
            if(File.Exists(mergeFilePath))
            {
                deploymentSteps.Add(new MergeConfigurationStep(
                        mergeFilePath,
                        webConfig,
                        true));
            }
            else if(File.Exists(xsltMergeFilePath))
            {
                deploymentSteps.Add( new MergeConfigurationStep(
                        xsltMergeFilePath,
                        webConfig,
                        true ));
            }

            return deploymentSteps;
        }

        /// <summary>
        /// Gets the default retract steps for web feature assembly unmerge
        /// </summary>
        /// <returns> The list of the default retract step </returns>
        public List<DeploymentStep> GetDefaultRetractSteps()
        {
            var deploymentSteps = new List<DeploymentStep>
                      {
                          new RemoveTemplateFilesStep(FeatureClass.TemplateFiles, InstallPath),
                          new RemoveIISLocationPathsStep(SiteId, VirtualPath, IisManager, FeatureClass)
                      };

            var webConfig = Path.Combine(
                InstallPath,
                "web.config");

            var unmergeFilePath = Path.Combine(FeatureClass.DirectoryPath, RelativeUnmergeFilePath);
            var xsltUnmergeFilePath = Path.Combine(FeatureClass.DirectoryPath, RelativeXsltUnmergeFilePath);

            //if( config file found ) then try to do unmerge
            if(File.Exists(unmergeFilePath) && File.Exists(webConfig))
            {
                deploymentSteps.Add(new MergeConfigurationStep(
                        unmergeFilePath,
                        webConfig,
                        true));
            }
            else if(File.Exists(xsltUnmergeFilePath) && File.Exists(webConfig))
            {
                deploymentSteps.Add(new MergeConfigurationStep(
                        xsltUnmergeFilePath,
                        webConfig,
                        true));
            }
            else
            {
                Trace.WriteLine(string.Format("Either config file or unmerge file not found for: {0}", this.FeatureClass.Name));
            }

            return deploymentSteps;
        }
        #endregion
    }
}
