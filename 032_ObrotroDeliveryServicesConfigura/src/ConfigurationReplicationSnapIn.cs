namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    using Installer.Properties;

    /// <summary>
    /// Addtional Delivery Services Cmdlets
    /// </summary>
    [RunInstaller(true)]
    public class ConfigurationReplicationSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the name of the PSSnapIn.
        /// </summary>
        /// <value>A string containing the short name of the PSSnapIn that is not localized.</value>
        /// <remarks>
        /// The name must be non-null and nonempty and must not contain a Microsoft namespace (Microsoft, Microsoft.*, Microsoft_*)
        /// or the Microsoft.PowerShell namespace or any sub-namespace. The name must be unique per version.
        /// </remarks>
        public override string Name
        {
            get
            {
                // The snap-in's registered name, kept as a fixed literal rather than a resource
                // because PowerShell requires a non-localized name that is unique per version.
                return "Obrotro.DeliveryServices.ConfigurationReplication.Commands";
            }
        }

        /// <summary>
        /// Gets the vendor name of the PSSnapIn.
        /// </summary>
        /// <value>The vendor name of the PSSnapIn.</value>
        public override string Vendor
        {
            get
            {
                // Returns the vendor text from the shared framework resources, so every Delivery
                // Services snap-in reports the same vendor.
                return FrameworkStepsResources.VendorResource;
            }
        }

        /// <summary>
        /// Gets the vendor resource of the PSSnapIn.
        /// </summary>
        /// <remarks>
        /// The string is of the format Resource.dll, -resource_id, where Resource is the assembly name containing
        /// the resource, resource_id is the Vendor Resource Id.
        /// </remarks>
        /// <value>A string containing an indirect reference to the localized Vendor name.</value>
        public override string VendorResource
        {
            get
            {
                // An indirect reference of the form "resource base name,resource id". It has to
                // match the FrameworkStepsResources type and its VendorResource key, or localized
                // vendor lookup fails.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; 
            }
        }

        /// <summary>
        /// Gets the description of the PSSnapIn.
        /// </summary>
        /// <value>A string containing the PSSnapIn description that is not localized.</value>
        public override string Description
        {
            // A localized description read from this assembly's Resources at the current UI
            // culture.
            get { return Resources.DescriptionResource; }
        }

        /// <summary>
        /// Gets the description resource of the PSSnapIn.
        /// </summary>
        /// <value>A string containing an indirect reference to the localized PSSnapIn description.</value>
        public override string DescriptionResource
        {
            // An indirect reference to the DescriptionResource key in this assembly's Resources.
            // Renaming that resource or its namespace breaks the lookup.
            get { return "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
