using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer
{
    /// <summary>
    /// RunInstaller lets the snap-in be registered with installutil so PowerShell can find it by
    /// Name.
    /// </summary>
    [RunInstaller(true)]
    public class RoamingPSSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the name of this Windows PowerShell snap-in.
        /// </summary>
        public override string Name
        {
            // This name is what Add-PSSnapin uses, so renaming it breaks scripts that load the
            // snap-in.
            get { return "Obrotro.DeliveryServices.Roaming.Install"; }
        }

        /// <summary>
        /// Gets the vendor of this Windows PowerShell snap-in.
        /// </summary>
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Gets the name of the vendor resource file for the Windows PowerShell snap-in.
        /// </summary>
        /// <remarks>
        /// Child classes should override this if they need to provide a different
        /// vendor resource name.  The default implementation is to use the name
        /// of the current class as the base name of the file.
        /// </remarks>
        public override string VendorResource
        {
            // The string has the form "TypeFullName,ResourceKey" and must match the resource class
            // and key that Vendor reads from.
            get { return typeof (FrameworkStepsResources).FullName + ",VendorResource"; }
        }

        /// <summary>
        /// Gets a description of this Windows PowerShell snap-in.
        /// </summary>
        public override string Description
        {
            get
            {
                return Obrotro.DeliveryServices.RoamingFeature.Installer.Properties.Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Gets the name of the description resource file for the Windows PowerShell snap-in.
        /// </summary>
        /// <remarks>
        /// Child classes should override this if they need to provide a different
        /// description resource name.  The default implementation is to use the name
        /// of the current class as the base name of the file.
        /// </remarks>
        public override string DescriptionResource
        {
            // Must name the same resource class and key as Description, or localized lookups will
            // disagree with the returned text.
            get { return typeof (Obrotro.DeliveryServices.RoamingFeature.Installer.Properties.Resources).FullName + ",DescriptionResource"; }
        }
    }
}
