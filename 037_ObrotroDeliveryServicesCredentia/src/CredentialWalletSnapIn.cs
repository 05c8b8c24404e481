/*
 * Defines the PowerShell snap-in that registers these commands; RunInstaller lets installutil
 * register it. Vendor and Description return already-localized text. VendorResource and
 * DescriptionResource give "base name,resource id" strings from which PowerShell can look up the
 * same text.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    using DisplayResources = Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources;

    [RunInstaller(true)]
    public class CredentialWalletSnapIn : PSSnapIn
    {
        #region Public Properties

        /// <summary>
        /// This is the name callers pass to Add-PSSnapin.
        /// </summary>
        public override string Name
        {
            get { return "Obrotro.DeliveryServices.CredentialWallet.Install"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            // The part before the comma names the resource class, and the part after it names the
            // entry within that class.
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return DisplayResources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources,DescriptionResource"; }
        }

        #endregion

    }
}
