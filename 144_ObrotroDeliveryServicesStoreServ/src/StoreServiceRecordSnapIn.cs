/*
 * Registers a PowerShell snap-in for the store service record installer cmdlets, and
 * RunInstaller(true) lets installer tooling such as InstallUtil register it. Vendor and
 * Description return already-loaded resource text. VendorResource and DescriptionResource give
 * PowerShell a "resource base name,resource name" pair so it can load the same text itself.
 */
namespace Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer.Properties;

    [RunInstaller(true)]
    public class StoreServiceRecordSnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return "Obrotro.DeliveryServices.StoreServiceRecordFeature.Install"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            // The part before the comma must stay the resource class that Vendor reads from.
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.StoreServiceRecordFeature.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
