/*
 * Installs a feature instance for a Windows service, with the service, internal and friendly names
 * supplied by a subclass through abstract properties. Add records the folder, event source and
 * start flag in fields, resolves the feature class, and hands CreateInstance three maps built by
 * the overridable Create methods, with no parent. Each Create method returns a new dictionary on
 * every call, so repeated installs do not collide on keys. Failures are traced with folder and
 * class id and rethrown.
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
    public abstract class InstallServiceBase : InstallBase
    {
        private const string FolderKey = "Folder";
        private string deployFolder;
        private string eventSourceName;
        private bool startWindowsService;

        protected abstract string ServiceName { get; }
        protected abstract string FriendlyName { get; }
        protected abstract string InternalName { get; }

        protected InstallServiceBase(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {

        }

        protected virtual IFeatureInstance Add(Guid classId, string folder, string eventSource = null, bool startService = true)
        {
            // Guid.Empty is passed as the required instance id.
            return Add(classId, folder, Guid.Empty, eventSource, startService);
        }

        protected virtual IFeatureInstance Add(Guid classId, string folder, Guid requiredInstanceId, string eventSource = null, bool startService = true)
        {
            Trace.WriteLine(String.Format("InstallServiceBase::Add: Using folder name {0}", folder));
            // Read by the Create methods, which run while the CreateInstance arguments are
            // evaluated below.
            this.deployFolder = folder;
            eventSourceName = eventSource;
            startWindowsService = startService;
            
            try
            {
                FeatureClass featureClass = FrameworkManagement.FrameworkController.GetClass(classId);
                if (featureClass == null)
                {
                    throw new FeatureClassNotFoundException(classId);
                }
                // Parent is null, so service instances are created without one.
                var instance = CreateInstance(featureClass, null, CreateProperties(), CreateReadOnly(), CreateParameters(), requiredInstanceId);

                return instance;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("InstallServiceBase::Add: Failed to add ServiceInstance: Folder: {0}, Service Id: {1}. {2}",
                        folder, classId, ex));
                throw;
            }
        }

        protected virtual Dictionary<string, string> CreateReadOnly()
        {
            return new Dictionary<string, string> { { "WindowsServiceName", ServiceName } };
        }
        
        protected virtual Dictionary<string, string> CreateParameters()
        {
            // Folder is always present, even when deployFolder is null or empty.
            var parameters = new Dictionary<string, string> { { FolderKey, deployFolder} };
            
            if (startWindowsService)
            {
                // The key's presence is the signal and its value is empty; when startService is
                // false the key is left out.
                parameters.Add("StartService",string.Empty);    
            }

            // Only a non-empty event source becomes a parameter, while CreateProperties records it
            // regardless, even as null.
            if (!string.IsNullOrEmpty(eventSourceName))
            {
                parameters.Add("EventSource", eventSourceName );
            }

            return parameters;
        }

        protected virtual Dictionary<string, string> CreateProperties()
        {
            // StartService is stored via bool.ToString, so the default startService of true gives
            // "True".
            return new Dictionary<string, string>()   
            {
                {"DeployFolder", deployFolder},
                {"EventSource", eventSourceName},
                {"StartService",startWindowsService.ToString()},
                {"WindowsServiceName", ServiceName},
                {"Name", InternalName},
                {"FriendlyName", FriendlyName}
            };
        }
    }
}
