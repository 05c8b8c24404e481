/*
 * Registers the installer cmdlets as a PowerShell snap-in. Name, vendor and description are
 * supplied as plain text, each paired with a "BaseName,ResourceName" reference that PowerShell can
 * use to load localized text.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse.Installer
{
    using System.ComponentModel;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Workflow.NFuse.Installer.Properties;
    using System.Management.Automation;

    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil run this class to register the
    /// snap-in.
    /// </summary>
    [RunInstaller(true)]
    public class NFuseWorkflowSnapIn : PSSnapIn
    {
        public override string Name
        {
            get
            {
                // This is the name passed to Add-PSSnapin.
                return "Obrotro.DeliveryServices.Workflow.NFuse.Install";
            }
        }

        // The vendor
        public override string Vendor
        {
            get
            {
                // The vendor text comes from the framework steps assembly's resources, not this
                // assembly's.
                return FrameworkStepsResources.VendorResource;
            }
        }

        // This property indicates the name of the file containing resources
        public override string VendorResource
        {
            get
            {
                // This points to the same FrameworkStepsResources entry that Vendor reads, so the
                // localized and plain values match.
                return @"Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }
        // Description
        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        // This property indicates the name of the file containing resources
        public override string DescriptionResource
        {
            get
            {
                // This names the Resources entry that Description reads.
                return @"Obrotro.DeliveryServices.Workflow.NFuse.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
