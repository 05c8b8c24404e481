/*
 * Registers the web application installer cmdlets as a PowerShell snap-in. Vendor and Description
 * return text from resource classes, while VendorResource and DescriptionResource name those same
 * resources as "type name,resource key" strings that PowerShell can look up itself.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.WebApplication.Installer.Properties;

namespace Obrotro.DeliveryServices.WebApplication.Installer
{
    /// <summary>
    /// RunInstaller(true) allows installer tooling such as installutil to register the snap-in
    /// under the Name below.
    /// </summary>
    [RunInstaller(true)]
    public class WebApplicationSnapIn : PSSnapIn
    {
        public override string Name
        {
            get
            {
                // This is the name that must be passed to Add-PSSnapin to load these cmdlets.
                return "Obrotro.DeliveryServices.WebApplication.Install";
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
            get
            {
                // Must keep pointing at the same resource key that the Vendor getter reads, so
                // that both forms yield the same vendor text.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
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
            get
            {
                // Refers to the DescriptionResource entry in this assembly's Resources class,
                // which is the value Description returns directly.
                return "Obrotro.DeliveryServices.WebApplication.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
