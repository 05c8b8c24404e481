using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Web.Commands
{
    /// <summary>
    /// The PowerShell snap-in for Web Tasks
    /// </summary>
    [RunInstaller(true)]
    public class IISCmdletsSnapIn : PSSnapIn
    {
        /// <summary>
        /// Name of this SnapIn
        /// </summary>
        public override string Name
        {
            // This name is the snap-in registration key used by Add-PSSnapin, so changing it
            // breaks existing registrations.
            get { return "Obrotro.DeliveryServices.Web.Commands"; }
        }

        /// <summary>
        /// Vendor name. Text stored in resource file to enable localization.
        /// </summary>
        public override string Vendor
        {
            // The vendor text comes from the shared framework resources, while VendorResource
            // points at this assembly's resources.
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Resource information in the form of [baseNameOfResource,stringIDInResource]
        /// </summary>
        public override string VendorResource
        {
            // The value must be the resource base name and string id separated by a comma, in the
            // form PowerShell expects.
            get { return typeof(Properties.Resources).FullName + ",VendorResource"; }
        }

        /// <summary>
        /// SnapIn description. Text stored in resource file to enable localization.
        /// </summary>
        public override string Description
        {
            get { return Properties.Resources.DescriptionResource; }
        }

        /// <summary>
        /// Resource information in the form of [baseNameOfResource,stringIDInResource]
        /// </summary>
        public override string DescriptionResource
        {
            // Same base-name-comma-id form as VendorResource, naming the DescriptionResource
            // string.
            get { return typeof(Properties.Resources).FullName + ",DescriptionResource"; }
        }
    }
}
