namespace Obrotro.DeliveryServices.ResourcesCommon.Installer
{
    using System;
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.ResourcesCommon.Installer.cmdlets;

    /// <summary>
    /// Exposes all constants used in the Resources api layer installer
    /// </summary>
    public class ResourcesCoreConstants
    {
        /// <summary>
        /// NOUN used for Add and Remove commands
        /// </summary>
        public const string RESOURCES_COMMON_NOUN = @"DSResourcesCommon";

        /// <summary>
        /// Unique identifier for the resources service installer.
        /// </summary>
        public static readonly Guid RESOURCES_COMMON_CLASS_ID =
            new System.Guid("879ab142-f796-4d9c-9523-a46848299025");
    }

    /// <summary>
    /// PS module for the resources api layer installation
    /// </summary>
    [RunInstaller(true)]
    public class ResourcesCoreSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the name of the PS Snapin
        /// </summary>
        public override string Name
        {
            // The registered snap-in name used with Add-PSSnapin. Renaming it requires
            // reinstalling the snap-in and updating every script that loads it by this name.
            get { return "Obrotro.DeliveryServices.ResourcesCommon.Install"; }
        }

        /// <summary>
        /// Gets the vendor for the Snapin
        /// </summary>
        public override string Vendor
        {
            get { return Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Gets the vendor resource string for the snapin
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // Resource strings use the "BaseName,ResourceId" form that PowerShell resolves
                // against the snap-in assembly to localize the vendor. The base name must match
                // the resource class the Vendor property reads, or the two can disagree.
                return
                    "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        /// <summary>
        /// Gets the description of the PS Snapin
        /// </summary>
        public override string Description
        {
            get { return Properties.Resources.DescriptionResource; }
        }

        /// <summary>
        /// Gets the description vendor string 
        /// </summary>
        public override string DescriptionResource
        {
            // Same "BaseName,ResourceId" form as VendorResource. It must name the resources class
            // behind the Description property so the localized and fallback text match.
            get { return "Obrotro.DeliveryServices.ResourcesCommon.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
