namespace Obrotro.DeliveryServices.SubscriptionsManagement.Commands
{
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    /// <summary>
    /// Registration for the PowerShell snap-in providing CmdLets for managing Delivery Services subscriptions.
    /// </summary>
    [RunInstaller(true)]
    public class SubscriptionsManagementCommands : PSSnapIn
    {      
        /// <summary>
        /// Gets the name of the PSSnapIn.
        /// </summary>
        public override string Name => "Obrotro.DeliveryServices.SubscriptionsManagement.Commands";

        /// <summary>
        /// Gets the vendor of the PSSnapIn.
        /// </summary>
        public override string Vendor => FrameworkStepsResources.VendorResource;

        /// <summary>
        /// Gets the string resource for the vendor of the PSSnapIn.
        /// </summary>
        public override string VendorResource => "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";

        /// <summary>
        /// Gets the description of the PSSnapIn.
        /// </summary>
        public override string Description => Properties.Resources.DescriptionResource;

        /// <summary>
        /// Gets a string which references the description of the PSSnapIn.
        /// </summary>
        public override string DescriptionResource => "Obrotro.DeliveryServices.DazzleResources.Installer.Properties.Resources,DescriptionResource";
    }
}
