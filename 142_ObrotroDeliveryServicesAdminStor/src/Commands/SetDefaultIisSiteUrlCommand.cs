/*
 * Sets up Set-DSDefaultIISSiteUrl, which takes an IIS site id and a URL, and ignores the cmdlet's
 * output.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    public class SetDefaultIisSiteUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Instance methods

        public SetDefaultIisSiteUrlCommand(IISSiteDetails siteDetails, string url)
        {
            // Only the site's Id is taken from siteDetails; its VirtualPath is not sent.
            Parameters.Add("SiteId", siteDetails.Id);
            Parameters.Add("Url", url);
        }

        public string CommandText
        {
            get { return "Set-DSDefaultIISSiteUrl"; }
        }

        public void SetResult(System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> results)
        {
        }

        #endregion
    }
}
