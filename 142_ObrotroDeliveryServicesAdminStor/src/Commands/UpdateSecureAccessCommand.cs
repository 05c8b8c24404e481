/*
 * Builds the parameter set for the Update-DSSecureAccess cmdlet from a store's IIS site details
 * and its SecureAccessOptions. The constructor does all the work, and SetResult discards any
 * output.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;

    /// <summary>
    /// Updates the Secure Access details against the store service
    /// </summary>
    [Localizable(false)]
    public class UpdateSecureAccessCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateSecureAccessCommand(IISSiteDetails iisSiteDetails, SecureAccessOptions secureAccessOptions)
        {
            this.BuildParameters(iisSiteDetails, secureAccessOptions);
        }

        /// <summary>
        /// storeSiteDetails, secureAccessOptions and its STAUrls list must all be non-null, because
        /// each is dereferenced while the parameters are added.
        /// </summary>
        private void BuildParameters(IISSiteDetails storeSiteDetails, SecureAccessOptions secureAccessOptions)
        {
            this.Parameters.Add("StoreServiceSiteId", storeSiteDetails.Id);
            this.Parameters.Add("StoreServiceVirtualPath", storeSiteDetails.VirtualPath);
            this.Parameters.Add("SecureAccessEnabled", secureAccessOptions.EnableSecureGateway);
            this.Parameters.Add("SecureAccessAddress", secureAccessOptions.Address);
            this.Parameters.Add("SecureAccessPort", secureAccessOptions.Port);
            // The STA URLs are passed as a new array made by ToArray, so later changes to the
            // STAUrls list do not reach this parameter.
            this.Parameters.Add("SecureAccessSTAUrls", secureAccessOptions.STAUrls.ToArray());
        }

        public string CommandText
        {
            get { return "Update-DSSecureAccess"; }
        }
        
        public void SetResult(Collection<PSObject> results)
        {
            // Nothing is returned expect for the fact it doesn't fail
        }
    }
}
