/*
 * Shared teardown logic for the deployment cmdlets. The full RemoveConfiguration stops each
 * running framework Windows service and deletes every feature instance. It then resets the
 * framework properties to first-use mode, removes every site and saves the controller. Finally it
 * resets the registry, removes all certificates and deletes the net.tcp port sharing firewall
 * rule. The per-site overload falls back to that full teardown when only one site exists.
 * Otherwise it deletes only the web application instances bound to the given site and then removes
 * that site.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Security;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Uninstall;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Utilities;
using Obrotro.DeliveryServices.Web.Framework;
using Obrotro.DeliveryServices.Web.IISAbstractions;
using Obrotro.StoreFront.Common;
using Obrotro.StoreFront.Configuration;
using Obrotro.StoreFront.ConfigurationManager.Firewall;
using Obrotro.StoreFront.ConfigurationManager.IIS;
using Obrotro.StoreFront.ConfigurationManager.Metadata;
using Obrotro.StoreFront.Custom;
using Obrotro.StoreFront.RootSite;
using Obrotro.StoreFront.WebHost;
using Obrotro.DeliveryServices.ConfigurationReplication.Framework;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.StoreFront
{
    /// <summary>
    /// Derived cmdlets such as ClearDeployment reach the removal logic through its protected
    /// methods, and they also use the Noun constant.
    /// </summary>
    public class DeploymentBase : Obrotro.StoreFront.ConfigurationManager.SDKInstallCmdletBase
    {
        /// <summary>
        /// Name of the inbound firewall rule deleted at the end of a full teardown.
        /// </summary>
        protected const string ObrotroNetTcpWcfPortSharing = "Obrotro net.tcp WCF Port Sharing";
        protected const string Noun = "Deployment";
        /// <summary>
        /// Written both as a framework property and to the registry, so both places report the same
        /// operation mode after a reset.
        /// </summary>
        private const string Firstuse = "FirstUse";

        /// <summary>
        /// Removes everything in a fixed order: services are stopped before their instances are
        /// deleted, and the controller is saved before the registry, certificate and firewall steps
        /// run.
        /// </summary>
        protected void RemoveConfiguration()
        {
            Trace.WriteLine($"{nameof(DeploymentBase)}::{nameof(RemoveConfiguration)}: Removing all StoreFront cofiguration");

            // Stop all services.
            var services = FrameworkManagement.FrameworkController.GetWindowsServiceInstances();

            // Each service is looked up by the WindowsServiceName key in its instance data, and
            // only services whose current status is Running are stopped.
            foreach (var srv in services.Where(serv => ServiceUtilities.GetService(serv.ReadOnlyData["WindowsServiceName"]).Status.Equals(ServiceControllerStatus.Running)))
            {
                ServiceUtilities.StopService(srv.ReadOnlyData["WindowsServiceName"]);
            }

            // Remove the feature instances.
            FrameworkManagement.FrameworkController.DeleteAllInstances();

            // Remove the cluster Id
            FrameworkManagement.FrameworkController.RemoveFrameworkProperty("ClusterId");
            // The cluster id is dropped and the console mode is put back to first use.
            FrameworkManagement.FrameworkController.SetFrameworkProperty("AdminConsoleOperationMode", Firstuse);

            // Remove any section applications we've added to sites
            var frameworkSites = FrameworkManagement.GetSites().Select(itm => itm.SiteId).ToList();

            // The site ids are copied into a list first, so removing sites does not alter the
            // sequence being looped over.
            foreach (var siteId in frameworkSites)
            {
                FrameworkManagement.RemoveSite(siteId);
            }

            // Persists the instance, property and site changes before the registry is touched.
            FrameworkManagement.FrameworkController.Save();

            // Reset the registry.
            StoreFrontRegistry.SetPlatformProperty("AdminConsoleOperationMode", Firstuse);
            // The interpolated boolean writes the string "True".
            StoreFrontRegistry.SetProperty(@"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\OneTimeConfiguration", "IsEnabled", $"{true}");

            // Remove all certificate data
            new CertificateStoreBase().RemoveAllCertificates();

            // Remove Net TCP firewall rule
            RemoveNetTcpPortSharingFirewallRule();
        }

        /// <summary>
        /// De-configures the StoreFront deployment at the specified IIS site
        /// </summary>
        /// <param name="iisSiteId">IIS site id of deployment to remove</param>
        /// <remarks>Other web sites configured with StoreFront deployments or in a multi-tenant scenario will remain configured and unaffected</remarks>
        protected void RemoveConfiguration(Int64 iisSiteId)
        {
            // Deletes only one site's instances. Other sites keep their configuration, services,
            // certificates and registry state.
            var sites = FrameworkManagement.GetSites();

            // Removing the last remaining site becomes a full teardown, so services, certificates,
            // registry and firewall are reset as well.
            if (sites.Count == 1)
            {
                RemoveConfiguration();
                return;
            }

            // Only instances that implement IWebApplicationInstance carry a SiteId. Instances of
            // any other kind are never deleted by this overload.
            var instances = FrameworkManagement.FrameworkController.FeatureInstances.OfType<IWebApplicationInstance>();

            foreach (var feature in instances.Where(inst => inst.SiteId == iisSiteId))
            {
                // The cast gives access to the instance Id needed by DeleteInstance.
                var featInst = (IFeatureInstance) feature;
                Trace.WriteLine(string.Format("{0}::RemoveConfiguration: Removing StoreFront instance {1} from site {2}", nameof(DeploymentBase), featInst.Id, iisSiteId));

                // Each instance is deleted individually with the flag set to true.
                FrameworkManagement.FrameworkController.DeleteInstance(featInst.Id, true);
            }

            // The site entry is removed only after all of its instances are gone.
            FrameworkManagement.RemoveSite(iisSiteId);
        }


        /// <summary>
        /// Uninstalls all instantiated framework feature packages from a StoreFront installation
        /// </summary>
        protected static void UninstallAllFeaturePackages()
        {
            // Delegates entirely to the framework uninstall helper.
            UninstallHelper.UninstallFeatureClasses();
        }

        /// <summary>
        /// Uses the FirewallManagement object provided by the base cmdlet class.
        /// </summary>
        private void RemoveNetTcpPortSharingFirewallRule()
        {
            // Remove the inbound port sharing service rule
            this.FirewallManagement.RemoveRuleByName(DeploymentBase.ObrotroNetTcpWcfPortSharing);
        }
    }
}
