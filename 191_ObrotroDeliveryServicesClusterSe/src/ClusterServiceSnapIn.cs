/*
 * Registers the cluster service cmdlets as a PowerShell snap-in. Each property gives either
 * display text read from a resource class or a reference to that text in "BaseName,ResourceId"
 * form.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.ClusterService.Installer.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.ClusterService.Installer;
using Obrotro.DeliveryServices.ClusterService.Installer.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;

namespace Obrotro.DeliveryServices.ClusterService.Installer
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find and run this class when the snap-in assembly
    /// is registered.
    /// </summary>
    [RunInstaller(true)]
    public class ClusterServiceSnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return @"Obrotro.DeliveryServices.ClusterService.Commands"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            // The resource class name before the comma and the key after it point to the same text
            // that Vendor returns.
            get { return @"Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return @"Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
