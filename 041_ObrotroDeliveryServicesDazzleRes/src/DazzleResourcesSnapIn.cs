/*
 * Registers the installer as a PowerShell snap-in, and RunInstaller(true) lets the .NET installer
 * tool run it. Vendor and Description return text from resource classes. The matching *Resource
 * properties name the same entries as "base name,key" strings for PowerShell to look up.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.DazzleResources.Installer.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.DazzleResources.Installer
{
    [RunInstaller(true)]
    public class DazzleResourcesSnapIn : System.Management.Automation.PSSnapIn
    {
        public override string Name
        {
            get
            {
                // This is the name used to add the snap-in to a session.
                return "Obrotro.DeliveryServices.DazzleResources.Install";
            }
        }

        public override string Vendor
        {
            get
            {
                return FrameworkStepsResources.VendorResource;
            }
        }

        public override string VendorResource
        {
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.DazzleResources.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
