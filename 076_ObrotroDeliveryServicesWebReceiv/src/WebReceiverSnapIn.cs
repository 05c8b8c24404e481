/*
 * Registers the assembly as a PowerShell snap-in, and RunInstaller(true) lets installer tooling
 * find it. Vendor and Description return localized strings. VendorResource and DescriptionResource
 * give "base name,resource id" pairs that point at those same resource strings.
 */
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.WebReceiver.Cmdlets.Properties;

namespace Obrotro.DeliveryServices.WebReceiver.Cmdlets
{
    [RunInstaller(true)]
    public class WebReceiverSnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return @"Obrotro.DeliveryServices.WebReceiver.Installer"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            get { return @"Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return @"Obrotro.DeliveryServices.WebReceiver.Cmdlets.Properties.Resources,DescriptionResource"; }
        }
    }
}
