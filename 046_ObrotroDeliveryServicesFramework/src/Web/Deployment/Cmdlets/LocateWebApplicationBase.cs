using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets
{
    /// <summary>
    ///     Base class for commands that will locate a web application based on a web feature instance, virtual location or
    ///     instance id.
    /// </summary>
    public abstract class LocateWebApplicationBase : DSCmdletBase
    {
        #region Constants

        /// <summary>
        ///     Parameter set for web application location virtual path.
        /// </summary>
        protected const string ParamSetWebLocation = "WebApplicationLocation";

        /// <summary>
        ///     Parameter set for web application location via instance.
        /// </summary>
        protected const string ParamSetInstance = "FeatureInstance";

        /// <summary>
        ///     Parameter set for featureinstance Id parameter
        /// </summary>
        protected const string ParamSetInstanceId = "FeatureInstanceId";

        #endregion

        #region Cmdlet Paramters

        /// <summary>
        ///     Id of the site within IIS - Web Application Location parameter set.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ParamSetWebLocation)]
        public long SiteId { get; set; }


        /// <summary>
        ///     Virtual path in IIS - Web Application Location parameter set.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ParameterSetName = ParamSetWebLocation)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath { get; set; }


        /// <summary>
        ///     Feature instance instance creation. FeatureInstance from which to find the web application.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = ParamSetInstance)]
        [ValidateNotNull]
        public IFeatureInstance FeatureInstance { get; set; }


        /// <summary>
        ///     Feature instance key if you don't have a FeatureInstance object
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ParamSetInstanceId)]
        [ValidateNotNullOrEmpty]
        public string FeatureInstanceId { get; set; }

        #endregion

        #region Properties

        /// <summary>
        ///     Returns an instance of the IIS manager
        /// </summary>
        protected IIISManager WebManager
        {
            get
            {
                // The manager is created once per cmdlet object and reused by later reads.
                if (_webManager != null) return _webManager;

                // A null from the factory becomes WebApplicationNotFoundException, so callers of
                // WebManager never get null.
                _webManager = IisManagerFactory.Create();
                if (_webManager == null)
                {
                    throw new WebApplicationNotFoundException();
                }
                return _webManager;

            }
        }

        /// <summary>
        ///     Returns an instance of ControllerService
        /// </summary>
        protected static IFrameworkController FrameworkController
        {
            get
            {
                // This reads the registry on every access rather than caching the controller.
                return DSRegistry.GetRegistry().FrameworkController;
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        ///     Member variable for IIS manager object
        /// </summary>
        private IIISManager _webManager;

        #endregion

        #region Helper Methods

        /// <summary>
        ///     Does the work of finding the site and virtual path, depending on parameter set detail.
        /// </summary>
        /// <param name="siteId">Site in which the web application was found.</param>
        /// <param name="virtualPath">Virtual path under which web application was found.</param>
        /// <returns>True if the site and virtual path were successfully obtained, false otherwise.</returns>
        protected bool FindWebApplicationSiteAndPath(out long siteId, out string virtualPath)
        {
            // Remember that if this is not really a web application instance, then these will not be valid!
            siteId = long.MinValue;
            // long.MinValue and an empty path are returned along with false and must not be used
            // as a real location.
            virtualPath = String.Empty;

            // If the caller provided the site location directly, then we can skip the rest and just try to instantiate the instance in the web application provided.
            if (ParameterSetName.Equals(ParamSetWebLocation))
            {
                // Try to instantiate the instance in this web application
                siteId = SiteId;
                virtualPath = VirtualPath;
                return true;
            }

            // Get the feature instance
            var instance = FindFeatureInstance();
            // An unknown id or an instance the controller no longer holds ends here with false.
            if (instance == null)
            {
                return false;
            }

            // Get the web application instance and validate it
            var webApp = FindWebApplicationInstance(instance);
            // False here means no WebApplicationInstance was found above the instance.
            if (webApp == null)
            {
                return false;
            }

            // Get the site and virtual path to work with IIS
            siteId = webApp.SiteId;
            virtualPath = webApp.VirtualPath;
            return true;
        }

        /// <summary>
        ///     Does the work of finding the site and virtual path, depending on parameter set detail.
        /// </summary>
        /// <returns>Web application object</returns>
        protected IWebApplication FindWebApplication()
        {
            long siteId;
            string virtualPath;
            // A false result gives null without creating the IIS manager.
            if (!FindWebApplicationSiteAndPath(out siteId, out virtualPath))
            {
                return null;
            }

            // Find the site in which the web application was found
            return WebManager.FindApplication(siteId, virtualPath);
        }

        /// <summary>
        ///     Given a feature instance, does the work of locating the web application instance that the instance is beneath in
        ///     the hierarchy.
        /// </summary>
        /// <param name="instance">Instance from which to find the web application.</param>
        /// <returns>Web application instance found or null if no web application instance could be found.</returns>
        protected static WebApplicationInstance FindWebApplicationInstance(IFeatureInstance instance)
        {
            // We have an instance, walk up the hierarchy until we find something if type WebApplicationInstance
            while (instance != null)
            {
                // Is this the one?
                if (instance is WebApplicationInstance)
                {
                    var webApp = instance as WebApplicationInstance;
                    return webApp;
                }
                // Get the next parent up the chain
                instance = FrameworkController.GetInstance(instance.ParentInstance);
            }
            return null;
        }

        /// <summary>
        ///     Given a virtual path and site id, find the appropriate web application instance if one exists.
        /// </summary>
        /// <param name="siteId">Site in which the web application was found.</param>
        /// <param name="virtualPath">Virtual path under which web application was found.</param>
        /// <returns>Webapplicationinstance or null</returns>
        protected static WebApplicationInstance FindWebApplicationInstance(long siteId, string virtualPath)
        {
            // Only WebApplicationInstance objects are considered; the first with the same site id
            // and a case-insensitive path match is returned, else null.
            return (from instance in FrameworkController.FeatureInstances select instance as WebApplicationInstance).FirstOrDefault((webApplication) => webApplication != null && webApplication.SiteId == siteId 
                                                                                                                                   && webApplication.VirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        ///     Given a parameter set, finds a feature instance in the current feature instance collection
        /// </summary>
        /// <returns>The found FeatureInstance or null</returns>
        protected IFeatureInstance FindFeatureInstance()
        {
            // Find the feature instance, regardless of what parameter set we are in it could be the just the web application feature instance
            switch (ParameterSetName)
            {
                case ParamSetWebLocation: return FindWebApplicationInstance(SiteId, VirtualPath);
                // The instance is fetched again by id so the controller's own copy is used rather
                // than the object passed in.
                case ParamSetInstance: return FrameworkController.GetInstance(FeatureInstance.Id);
                // The Guid constructor throws FormatException when FeatureInstanceId is not Guid
                // text.
                case ParamSetInstanceId: return FrameworkController.GetInstance(new Guid(FeatureInstanceId));
            }
            // An unknown parameter set gives null rather than an exception.
            return null;
        }

        #endregion
    }
}
