/*
 * Installs and removes the protocol transition Windows service on top of InstallServiceBase, which
 * receives the service, display and internal names through the overrides below.
 * AddProtocolTransition registers the feature type through the base Add, places the resources
 * app-pool identity in a local service-users group, restarts the service, and then reads the
 * configured feature back. RemoveProtocolTransition deletes the framework instance of that feature
 * type if one exists. Both methods log the failure and rethrow.
 */
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.WindowsServices.ProtocolTransition;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.StoreFront.Stores.ProtocolTransition
{
    /// <summary>
    /// Protocol Transition Windows Service Installer
    /// </summary>
    public class ProtocolTransitionInstaller : InstallServiceBase
    {
        /// <summary>
        /// This is the local group that the resources app-pool account joins.
        /// </summary>
        private const string PTSGroupName = @"ObrotroStoreFrontPTServiceUsers";
        /// <summary>
        /// The three name overrides are read by the base installer; they identify the Windows
        /// service that this class installs and restarts.
        /// </summary>
        protected override string ServiceName
        {
            get
            {
                return @"ObrotroStoreFrontProtocolTransition";
            }
        }
        protected override string FriendlyName
        {
            get
            {
                return @"Protocol Transition Service";
            }
        }
        protected override string InternalName
        {
            get
            {
                return @"ProtocolTransitionService";
            }
        }
        /// <summary>
        /// This is the IIS virtual account of the resources app pool; it is the member that gets
        /// added to the group.
        /// </summary>
        private const string ResourcesAppPool = "IIS AppPool\\Obrotro Delivery Services Resources";
         /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="management"></param>
        /// <param name="certificateManagement"></param>
        /// <param name="securityGroupManagement"></param>
        public ProtocolTransitionInstaller(
            IFrameworkManagement management, ICertificateManagement certificateManagement,
            ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }

        /// <summary>
        /// Service Methods
        /// </summary>
        public ProtocolTransitionService AddProtocolTransition(string folder, string eventSource = null, bool startService = true)
        {
            Trace.WriteLine(string.Format("ProtocolTransitionInstaller::AddProtocolTransition: Using folder name {0}", folder));
            try
            {
                Guid pTGuid = FeatureConstants.ProtocolTransitionFeatureType;
                // The base Add receives the feature type GUID, the install folder, the optional
                // event source and whether to start the service.
                Add(pTGuid, folder, eventSource, startService);
                // The group change comes after Add, and the service restart follows it.
                SecurityGroupManagement.AddMemberToGroup(ResourcesAppPool, PTSGroupName, true);
                // WCF service must be restarted after being added to a user group
                ServiceUtilities.RestartService(ServiceName, true);
                Trace.WriteLine(string.Format("ProtocolTransitionInstaller::AddProtocolTransition: Completed addition of {0}", folder));
                // The returned value is re-read from configuration through the factory, not built
                // locally; the cast assumes the factory yields a ProtocolTransitionService.
                return (ProtocolTransitionService)FrameworkManagement.GetConfigBasedFeature(new ProtocolTransitionServiceFactory());
            }
            catch (Exception ex)
            {
                // The folder and the full exception are logged, and the bare throw rethrows the
                // original exception to the caller.
                Trace.WriteLine(string.Format("ProtocolTransitionInstaller::AddProtocolTransition: Failed to add Protocol Transition Windows Service: Folder: {0}, {1}", folder, ex));
                throw;
            }
        }

        /// <summary>
        /// Service Methods
        /// </summary>
        public void RemoveProtocolTransition()
		{
			// check if it exists
			Trace.WriteLine("ProtocolTransitionInstaller::RemoveProtocolTransition: Removing Protocol Transition Windows Service");

			try
			{
                // Only the first instance of the feature type is deleted; when there is none the
                // method does nothing and writes no further trace.
                var pt = FrameworkManagement.FrameworkController.GetInstancesOfClass(FeatureConstants.ProtocolTransitionFeatureType).FirstOrDefault();
                if (pt != null)
                {
                    FrameworkManagement.FrameworkController.DeleteInstance(pt.Id, true);
                    Trace.WriteLine("ProtocolTransitionInstaller::RemoveProtocolTransition: Removed Protocol Transition Windows Service");
                }
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("ProtocolTransitionInstaller::RemoveProtocolTransition: Failed to remove Protocol Transition Windows Service: {0}", ex));
				throw;
			}
		}
	}
}
