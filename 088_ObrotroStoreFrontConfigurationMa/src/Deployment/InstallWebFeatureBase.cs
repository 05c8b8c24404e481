/*
 * Creates a web-type feature instance beneath a given parent instance and returns it. Add stores
 * the parent and class id in fields, looks up the feature class through the framework controller,
 * then builds three dictionaries and passes them to the inherited CreateInstance. CreateParameters
 * reads the stored parent, so it only works after Add has set it. Subclasses can override the
 * three builders; by default only the parent id parameter is supplied. Any failure is traced and
 * rethrown.
 */
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obrotro.StoreFront.ConfigurationManager.Deployment
{
    /// <summary>
    /// Web type feature installation and configuration
    /// </summary>
    public class InstallWebFeatureBase : InstallBase
    {
        /// <summary>
        /// Parameter key under which the parent instance's id is passed to the new instance.
        /// </summary>
        private const string parentInstanceIdKey = 
            "ParentInstanceId";
        private const string classIdKey = 
            "FeatureClassId";
        /// <summary>
        /// Set by Add and read by CreateParameters during the same call.
        /// </summary>
        private IFeatureInstance parent;
        private Guid featureClassId;
        private Obrotro.DeliveryServices.Framework.Feature.FeatureClass featureClass;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallWebFeatureBase"/> class.
        /// </summary>
        /// <param name="management">The framework management.</param>
        /// <param name="certificateManagement">The certificate management.</param>
        /// <param name="securityGroupManagement">The security group management.</param>
        public InstallWebFeatureBase(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }

        /// <summary>
        /// Add the web application and verify the result
        /// </summary>
        public virtual IFeatureInstance Add(Guid classId, IFeatureInstance parentInstance)
        {
            this.parent = parentInstance;
            this.featureClassId = classId;
            try
            {
                // The root is used only to trace its virtual path; if it is not a web application
                // instance the cast throws, and the catch traces and rethrows.
                var root = (Obrotro.DeliveryServices.Framework.Web.Feature.Web.IWebApplicationInstance)parentInstance.GetRoot();
                Trace.WriteLine(string.Format("InstallWebFeatureBase::Add: Using VirtualPath '{0}'", root.VirtualPath));
                // A class id unknown to the controller gives null, which becomes a
                // FeatureClassNotFoundException.
                this.featureClass = FrameworkManagement.FrameworkController.GetClass(classId);
                if (this.featureClass == null)
                {
                    throw new FeatureClassNotFoundException(classId);
                }
                // C# evaluates arguments left to right, so the builders run in the order
                // properties, read-only, parameters.
                IFeatureInstance featureInstance = CreateInstance(this.featureClass, parentInstance, CreateProperties(), CreateReadOnly(), CreateParameters(), Guid.Empty);
                if (featureInstance == null)
                {
                    Trace.WriteLine("WebFeatureInstance could not be created.");
                    throw new Exception("WebFeatureInstance could not be created.");
                }

                return featureInstance;
            }
            catch(Exception e)
            {
                Trace.WriteLine(string.Format("InstallWebApplicationBase::Add: Failed to add WebApplicationInstance: {0}, {1}", classId, e));
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Creates the parameters.
        /// </summary>
        protected virtual Dictionary<string, string> CreateParameters()
        {
            // Holds exactly one entry, keyed ParentInstanceId, with the parent's Id as text.
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                { parentInstanceIdKey, this.parent.Id.ToString() }
            };
            return dictionary;
        }

        /// <summary>
        /// Creates the read only.
        /// </summary>
        protected virtual Dictionary<string, string> CreateReadOnly()
        {
            // A new empty dictionary on each call, so no two instances share one.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Creates the properties.
        /// </summary>
        protected virtual Dictionary<string, string> CreateProperties()
        {
            // Empty by default; subclasses override this to supply properties.
            return new Dictionary<string, string>();
        }
    }
}
