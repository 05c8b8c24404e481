/*
 * Registers the installer cmdlets as a Windows PowerShell snap-in. RunInstaller lets installation
 * tools find this PSSnapIn, and the overridden properties supply its name, vendor and description,
 * with plain strings and with resource references.
 */
namespace Obrotro.DeliveryServices.Features.PeerResolutionService.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    [RunInstaller(true)]
    public class PeerResolutionSnapIn : PSSnapIn
    {
        public override string Name
        {
            get
            {
                // Add-PSSnapin loads the snap-in by this name, so any change breaks scripts that
                // load it.
                return "Obrotro.DeliveryServices.PeerResolutionService.Install.Commands";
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
                // Uses the "BaseName,ResourceName" form so PowerShell can look up a localized
                // vendor string. It names the same resource that Vendor reads.
                return @"Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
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
                // Must point at the same resource entry that Description reads, in the same
                // "BaseName,ResourceName" form.
                return @"Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Properties.Resources,DescriptionResource";
            }
        }

        public PeerResolutionSnapIn()
            : base()
        {
        }
    }
}
