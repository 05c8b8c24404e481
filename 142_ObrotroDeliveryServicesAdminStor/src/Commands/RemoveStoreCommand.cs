namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;

    /// <summary>
    /// Removes the store identified by its IIS site id and virtual path.
    /// </summary>
    [Localizable(false)]
    public class RemoveStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The site details are read at construction, so later changes to the passed object are not
        /// sent.
        /// </summary>
        public RemoveStoreCommand(IISSiteDetails storeSiteDetails)
        {
            this.BuildParameters(storeSiteDetails);
        }
        
        private void BuildParameters(IISSiteDetails storeSiteDetails)
        {
            this.Parameters.Add("SiteId", storeSiteDetails.Id);
            this.Parameters.Add("VirtualPath", storeSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Remove-DSStore2"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // Remove store doesn't return anything and we don't expect any errors to be raised
            // We can just ignore the return object.
        }
    }
}
