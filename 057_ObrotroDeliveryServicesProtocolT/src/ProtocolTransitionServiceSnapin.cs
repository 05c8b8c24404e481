namespace Obrotro.DeliveryServices.ProtocolTransitionService.Installer
{
    #region using

    using System.ComponentModel;
    using System.Management.Automation;
    using Framework.Deployment.Steps.Properties;
    using Installer.Properties;
    using PTSResources = Properties.Resources;

    #endregion

    /// <summary>
    /// This class defined the snapin for the feature and automatically gets called when a powershell session is started up
    /// </summary>
    [RunInstaller(true)]
    public class ProtocolTransitionServiceSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the name of this Snap-in  as  it  will  be  displayed  in
        /// management  applications.
        /// </summary>
        public override string Name
        {
            get
            {
                // The returned name is the name users pass to Add-PSSnapin, so changing it breaks
                // existing scripts that load the snap-in.
                return "Obrotro.DeliveryServices.ProtocolTransitionService.Install";
            }
        }

        /// <summary>
        /// Gets the vendor  of  this  Snap-in  as  it  will  be  displayed  in
        /// management  applications.
        /// </summary>
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Gets the localized name of this Snap-in. This name is used for formatting and
        /// parsing purposes.
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // PowerShell reads this as "base name,resource id"; the base name must match the
                // resource class's full name or the localized vendor lookup fails.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        /// <summary>
        /// Gets the description  of  this  Snap-in  as  it  will  be  displayed  in
        /// management  applications.
        /// </summary>
        public override string Description
        {
            // Read from the resource class so the shown text follows the current UI culture.
            get { return PTSResources.DescriptionResource; }
        }

        /// <summary>
        /// Gets the localized description of this Snap-in. This description is used for formatting and
        /// parsing purposes.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // Same "base name,resource id" format as the vendor resource; keep it in step with
                // the Resources class namespace if either is renamed.
                return "Obrotro.DeliveryServices.Features.ProtocolTransitionService.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
