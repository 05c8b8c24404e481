/*
 * Creates a feature instance of a given class under an optional parent, adding a deploy folder and
 * an event source name to maps the caller may supply. Add stores its arguments in fields, and the
 * three overridable Create methods then read those fields to build the maps passed to
 * CreateInstance, so they depend on Add running first. Caller-supplied dictionaries are filled in
 * place, not copied. Any failure, including an unknown class, is traced with folder and class id
 * and rethrown.
 */
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obrotro.StoreFront.ConfigurationManager.Deployment
{
    public class InstallBasicBase : InstallBase
    {
        /// <summary>
        /// Parameter key for the deploy folder; the property map uses "DeployFolder" instead.
        /// </summary>
        private const String folderKey = "Folder";
        private String deployFolder;
        private Dictionary<string, string> data;
        private Dictionary<string, string> readOnlyData;
        private Dictionary<string, string> parameterData;
        private string eventSourceName;

        public InstallBasicBase(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)

            : base(management, certificateManagement, securityGroupManagement)
        {

        }

        public IFeatureInstance Add(Guid classId, string folder, Guid requiredInstanceId, IFeatureInstance parent = null, string eventSource = null, Dictionary<string, string> featureData = null, Dictionary<string, string> featureReadOnlyData = null, Dictionary<string, string> featureParameterData = null)
        {
            Trace.WriteLine(String.Format("InstallBasicBase::Add: Using folder name {0}", folder));
            // These fields must be set before the Create calls below, which read them instead of
            // taking arguments.
            this.deployFolder = folder;
            this.eventSourceName = eventSource;
            this.data = featureData;
            this.readOnlyData = featureReadOnlyData;
            this.parameterData = featureParameterData;

            try
            {
                FeatureClass featureClass = FrameworkManagement.FrameworkController.GetClass(classId);
                if (featureClass == null)
                {
                    throw new FeatureClassNotFoundException(classId);
                }


                // Arguments evaluate left to right, so the property map is built before the
                // read-only and parameter maps.
                var instance = CreateInstance(featureClass, parent, CreateProperties(), CreateReadOnly(), CreateParameters(), requiredInstanceId);

                return instance;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("InstallBasicBase::Add: Failed to add BasicInstance: Folder: {0}, Class: {1}. {2}",
                        folder, classId, ex));
                throw;
            }
        }

        protected virtual Dictionary<string, string> CreateReadOnly()
        {
            // A null map becomes an empty one; a supplied map is passed through unchanged.
            return readOnlyData ?? new Dictionary<string, string>();
        }

        protected virtual Dictionary<string, string> CreateParameters()
        {
            if (parameterData == null)
            {
                parameterData = new Dictionary<string, string>();
            }

            if (!String.IsNullOrEmpty(deployFolder))
            {
                // Dictionary.Add throws if the caller's map already holds "Folder"; a null or
                // empty folder adds nothing.
                parameterData.Add(folderKey, deployFolder);
            }

            return parameterData;
        }

        protected virtual Dictionary<string, string> CreateProperties()
        {
            if (data == null)
            {
                data = new Dictionary<string, string>();
            }

            // Only null is skipped here, so an empty folder is still stored as DeployFolder
            // although CreateParameters omits it.
            if (deployFolder != null)
            {
                data.Add("DeployFolder", deployFolder);
            }

            // Added even when the event source is null, giving a null value.
            data.Add("EventSource", eventSourceName);

            return data;
        }
    }
}
