/*
 * Adds and removes the HTML5 client virtual folder beneath a Web Receiver's root web application.
 * Add checks its arguments, finds the root application instance, and returns early if a folder of
 * the HTML5 virtual folder feature type already exists under it. Otherwise it stores the client
 * path in a field, makes sure the feature class is registered, and calls the base Add with the
 * root instance as parent. The CreateParameters override reads that field, so the path has to be
 * stored before the base Add runs. Remove finds the first such folder under the root application
 * and removes it by id.
 */
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Obrotro.StoreFront.WebReceiver.Html5Receiver
{
    public class Html5VirtualFolderInstaller : InstallWebFeatureBase
    {
        /// <summary>
        /// HTML5 Virtual Folder installation parameter names.
        /// </summary>
        private const string HTML5VirtualFolderName = "HTML5ClientVirtualFolder";

        /// <summary>
        /// Holds the clientPath from the latest Add and is null until Add gets that far. Because it
        /// is instance state, Add calls on the same installer share it.
        /// </summary>
        private string physicalPath;

        // relative to the web receiver virtual path - has initial /
        private const string virtualPath = "/clients/HTML5Client";

        /// <summary>
        /// Certificate and security group management default to null and are passed straight to the
        /// base class.
        /// </summary>
        public Html5VirtualFolderInstaller(
            IFrameworkManagement management, 
            ICertificateManagement certificateManagement = null, 
            ISecurityGroupManagement securityGroupManagement = null) 
            : base(management, certificateManagement, securityGroupManagement) { }

        public void Add(WebReceiverService webReceiverService, string clientPath)
        {
            // Both null checks sit outside the try block, so an ArgumentNullException reaches the
            // caller without the failure trace.
            if (webReceiverService == null)
            {
                throw new ArgumentNullException("webReceiverService");
            }
            if (clientPath == null)
            {
                throw new ArgumentNullException("clientPath");
            }

            try
            {
                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddWebReceiverHtml5ClientVirtualFolder: Virtual Path: {0}, Friendly Name: {1}", webReceiverService.VirtualPath, webReceiverService.FriendlyName));

                var webReceiverInstance = GetRootWebApplicationInstance(webReceiverService);

                // Any existing HTML5 virtual folder under this Web Receiver makes Add a no-op, so
                // repeated calls do not create duplicate folders.
                var existingFolder = FrameworkManagement.FrameworkController.GetDescendentInstancesOfClass((IFeatureInstance)webReceiverInstance, FeatureConstants.Html5IISVirtualFolderFeatureType).Any();
                
                if (existingFolder)
                {
                    Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddWebReceiverHtml5ClientVirtualFolder: Html5 folder already added. Virtual Path: {0}, Friendly Name: {1}", webReceiverService.VirtualPath, webReceiverService.FriendlyName));

                    return;
                }

                // This must be set before the base Add so that CreateParameters reports the new
                // physical path and not a value left from an earlier call.
                physicalPath = clientPath;
                FrameworkManagement.GetOrInstallClass(FeatureConstants.Html5IISVirtualFolderFeatureType, HTML5VirtualFolderName);
                // The root web application instance is passed as the parent, so the folder is
                // created under this particular Web Receiver.
                base.Add(FeatureConstants.Html5IISVirtualFolderFeatureType, (IFeatureInstance)webReceiverInstance);

                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddWebReceiverHtml5ClientVirtualFolder: Service Configured, Virtual Path: {0}, SiteId: {1}", webReceiverService.VirtualPath, webReceiverService.FriendlyName));

            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddWebReceiverHtml5ClientVirtualFolder: Failed to add Receiver Html5 Virtual folder for Web Receiver: Virtual Path: {0}. {1}", webReceiverService.VirtualPath, ex));
                throw;
            }
        }

        public void Remove(WebReceiverService webReceiverService)
        {
            if (webReceiverService == null)
            {
                throw new ArgumentNullException("webReceiverService");
            }

            try
            {
                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddWebReceiverHtml5ClientVirtualFolder: Virtual Path: {0}, Friendly Name: {1}", webReceiverService.VirtualPath, webReceiverService.FriendlyName));

                var webReceiverInstance = (IFeatureInstance)GetRootWebApplicationInstance(webReceiverService);

                // FirstOrDefault means only one folder is removed per call, and a missing folder
                // leads to the early return below.
                var existingFolder = FrameworkManagement.FrameworkController.GetDescendentInstancesOfClass(webReceiverInstance, FeatureConstants.Html5IISVirtualFolderFeatureType).FirstOrDefault();

                if (existingFolder == null)
                {
                    Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddWebReceiverHtml5ClientVirtualFolder: Html5 folder does not exist. Virtual Path: {0}, Friendly Name: {1}", webReceiverService.VirtualPath, webReceiverService.FriendlyName));
                    return;
                }

                // Removal uses the id of the folder instance that was found, not the feature type.
                base.Remove(existingFolder.Id);

                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddWebReceiverHtml5ClientVirtualFolder: Service Configured, Virtual Path: {0}, SiteId: {1}", webReceiverService.VirtualPath, webReceiverService.FriendlyName));

            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("WebReceiverServiceInstaller::AddWebReceiverHtml5ClientVirtualFolder: Failed to add Receiver Html5 Virtual folder for Web Receiver: Virtual Path: {0}. {1}", webReceiverService.VirtualPath, ex));
                throw;
            }
        }

        /// <summary>
        /// Starts from the base dictionary and adds two entries. For example, after Add(service,
        /// clientPath) it holds VirtualFolderPath = "/clients/HTML5Client" and PhysicalPath =
        /// clientPath. Dictionary.Add throws if the base dictionary already has either key. If Add
        /// never set the field, PhysicalPath is null.
        /// </summary>
        protected override Dictionary<string, string> CreateParameters()
        {
            var parameters = base.CreateParameters();

            parameters.Add("VirtualFolderPath", virtualPath);
            parameters.Add("PhysicalPath", physicalPath);

            return parameters;
        }
    }
}
