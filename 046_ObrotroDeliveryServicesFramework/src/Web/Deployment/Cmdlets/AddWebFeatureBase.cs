using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using System;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets
{
    /// <summary>
    ///     Add an instance of a feature that is under a web application.
    /// </summary>
    public abstract class AddWebFeatureBase : AddFeatureBase
    {
        #region Parameter Sets


        /// <summary>
        /// Parameter set names are matched against ParameterSetName in both switches of
        /// ProcessRecord, so renaming one means changing the attributes and the case labels
        /// together.
        /// </summary>
        protected const string PARAM_SET_WEB_LOCATION = "WebApplicationLocation";

        protected const string PARAM_SET_PARENT_INSTANCE = "ParentInstance";

        protected const string PARAM_SET_PARENT_ID = "ParentInstanceId";

        #endregion

        #region Parameters  

        /// <summary>
        ///     The id of the feature class to instantiate.
        /// </summary>
        public abstract Guid ClassId { get; }


        /// <summary>
        ///     Id of the site within IIS where the instance should be installed - Web Application Location parameter set.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = PARAM_SET_WEB_LOCATION)]
        public long SiteId { get; set; }


        /// <summary>
        ///     Virtual path in IIS where the instance should be installed - Web Application Location parameter set.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ParameterSetName = PARAM_SET_WEB_LOCATION)]
        [ValidateNotNullOrEmpty]
        public string VirtualPath { get; set; }


        /// <summary>
        ///     FeatureInstance under which the controller should create the new instance
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = PARAM_SET_PARENT_INSTANCE)]
        [ParentInstanceId(PARAM_SET_PARENT_ID)]
        [ValidateNotNull]
        public IFeatureInstance ParentInstance { get; set; }


        /// <summary>
        ///     Id of the FeatureInstance under which the controller should create the new instance
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = PARAM_SET_PARENT_ID)]
        [ValidateNotNullOrEmpty]
        public string ParentInstanceId { get; set; }


        #endregion

        #region Cmdlet Overrides

        /// <summary>
        ///     Do the actual work of creating the instance
        /// </summary>
        protected override void ProcessRecord()
        {
            // ParameterSetName is resolved by PowerShell before ProcessRecord runs, so exactly one
            // of the three sets is active here.
            Trace.WriteLine("AddWebFeatureBase::ProcessRecord with param set: " + ParameterSetName);

            // Give the caller a chance not to proceed
            var target = String.Empty;
            // The ShouldProcess target only describes the request for -WhatIf and -Confirm; it is
            // built before any lookup, so a missing parent or class is not reported until after
            // confirmation.
            switch (ParameterSetName)
            {
                case PARAM_SET_WEB_LOCATION:
                    // For site 1 and path "/app" the target text is "1 : /app " with a trailing
                    // space.
                    target = String.Format("{0} : {1} ", SiteId, VirtualPath);
                    break;
                case PARAM_SET_PARENT_INSTANCE:
                    // In this set ParentInstance has passed ValidateNotNull, so reading Id cannot
                    // hit a null object.
                    target = ParentInstance.Id.ToString();
                    break;
                case PARAM_SET_PARENT_ID:
                    target = ParentInstanceId;
                    break;
                default:
                    throw new ApplicationFailedException();
            }
            // Returning here writes nothing to the pipeline and creates nothing, which is how
            // -WhatIf and a declined confirmation behave.
            if (!ShouldProcess(target))
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord ShouldProcess returned false - user aborted");
                return;
            }

            // Get the controller
            var controller = DSRegistry.GetRegistry().FrameworkController;

            // Validate provided class id. This will confirm a) the Guid is being used and b) that the class exists
            var featureClass = controller.GetClass(ClassId);
            // The class must be known before the parent is looked up, because its ParentType
            // decides which parent class is acceptable.
            if (featureClass == null)
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord The feature class " + ClassId + " could not be found!");
                throw new FeatureClassNotFoundException(ClassId);
            }
            // parentId is a class type, not an instance id; it is compared with parent.ClassType
            // below.
            var parentId = featureClass.ParentType;

            // Get the parent instance depending on what parameter set was used.
            IFeatureInstance parent;
            switch (ParameterSetName)
            {
                case PARAM_SET_WEB_LOCATION:
                    Trace.WriteLine("AddWebFeatureBase::ProcessRecord Getting parent instance from web location " + SiteId + " " + VirtualPath);
                    // In this set the returned parent may be any instance of the parent class that
                    // sits at or under the given web application.
                    parent = FindParentFromIISDetails(controller, SiteId, VirtualPath, parentId);
                    break;
                case PARAM_SET_PARENT_INSTANCE:
                    Trace.WriteLine("AddWebFeatureBase::ProcessRecord Getting parent instance from FeatureInstance object passed in");
                    parent = ParentInstance;
                    break;
                case PARAM_SET_PARENT_ID:
                    Trace.WriteLine("AddWebFeatureBase::ProcessRecord Getting parent instance from parent instance id " + ParentInstanceId);
                    // The Guid constructor throws FormatException for text that is not a Guid;
                    // ValidateNotNullOrEmpty only rules out null and empty strings.
                    var instanceId = new Guid(ParentInstanceId);
                    // An id that matches no instance leaves parent null, which is handled by the
                    // check below.
                    parent = controller.FeatureInstances.FirstOrDefault((f => f.Id.Equals(instanceId)));
                    break;
                default:
                    Trace.WriteLine("AddWebFeatureBase::ProcessRecord Unhandled parameter set invoked: \"" + ParameterSetName + "\"");
                    throw new ApplicationFailedException();
            }
            // Every parameter set can end here with no parent: no match at the location, an
            // unknown id, or a null from FirstOrDefault.
            if (parent == null)
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord The parent instance is null!");
                throw new FeatureInstanceNotFoundException(parentId);
            }


            // Is the parent instance of the correct type?
            if (!parent.ClassType.Equals(parentId))
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord The parent instance's class id is " + parent.ClassType + " and not the expected " + parentId);
                throw new FeatureInstanceNotFoundException();
            }
            Trace.WriteLine("AddWebFeatureBase::ProcessRecord Found parent feature instance with id " + parent.Id);


            // No extra properties are passed; the new instance gets an empty settings dictionary.
            var instance = CreateInstance(featureClass, parent, new Dictionary<string, string>());
            if (instance == null)
            {
                Trace.WriteLine("AddWebFeatureBase::ProcessRecord IFrameworkController::CreateInstance returned null. This should have thrown an exception!");
                throw new FeatureInstanceCreationException();
            }
            WriteVerbose(FrameworkStepsResources.AdditionSuccess);
            WriteObject(instance);
            Trace.WriteLine("AddWebFeatureBase::ProcessRecord completed okay.");
        }


        /// <summary>
        ///     Handler exceptions here just as for all the other cmdlets, but issue a more useful error message to the output pipeline
        /// </summary>
        /// <param name="ex">Exception that occurred</param>
        protected void WriteFailure(Exception ex)
        {
            // The warning carries the resource text while the ErrorRecord keeps the original
            // exception and uses its full type name as the error id.
            Trace.WriteLine("AddWebFeatureBase::Write passed exception: " + ex);
            base.WriteWarning(FrameworkStepsResources.AdditionFailure);
            var errorRecord = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
            // This means the exception will be written to the output too
            WriteError(errorRecord);
        }


        #endregion

        #region Helper Methods

        /// <summary>
        ///     Given details of the location of a web application in IIS, try to find the feature instance in the controller.
        ///     This will be used to create an instance of a class that lives under a particular web application.  If it can't be
        ///     found, then that is a failure.
        /// </summary>
        /// <param name = "controller" >
        ///     Feature controler that we can use to work out if we have found the correct instance
        /// </param>
        /// <param name = "siteId">The site's id</param>
        /// <param name = "virtualPath">Path under the web site where the web application should be</param>
        /// <param name = "parentId">The class type of the parent.  Any instance of this class can work.</param>
        /// <returns>The feature instance found or null</returns>
        private static IFeatureInstance FindParentFromIISDetails(IFrameworkController controller, long siteId, string virtualPath, Guid parentId)
        {            
            // The first matching instance in controller order wins; if several parent-class
            // instances sit in the same web application, only one is used.
            foreach (var feature in controller.FeatureInstances)
            {
                // The class type is tested first so the parent walk runs only for candidates of
                // the right class.
                if (feature.ClassType.Equals(parentId) && IsFeatureInstanceInWebApp(controller, feature, siteId, virtualPath)) return feature;
            }
            return null;
        }


        /// <summary>
        ///     Is the feature instance in a particular web application?
        /// </summary>
        /// <param name = "controller" >
        ///     Feature controler that we can use to work out if we have found the correct instance
        /// </param>
        /// <param name="featureInstance">Instance to check</param>
        /// <param name="siteId">The site's id</param>
        /// <param name="virtualPath">Path under the web site where the web application should be</param>
        private static bool IsFeatureInstanceInWebApp(IFrameworkController controller, IFeatureInstance featureInstance, long siteId, string virtualPath)
        {
            // A null here also ends the walk when GetInstance returns null for a parent id.
            if (featureInstance == null) return false;

            var wai = featureInstance as IWebApplicationInstance;

            // Compare instance location with web application location
            if (wai != null) return wai.SiteId == siteId && wai.VirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase);

            // If the instance is not the web application, recurse along the instances to move closer to the web application
            return !featureInstance.ParentInstance.Equals(Guid.Empty) && IsFeatureInstanceInWebApp(controller, controller.GetInstance(featureInstance.ParentInstance), siteId, virtualPath);
        }

        #endregion
    }
}
