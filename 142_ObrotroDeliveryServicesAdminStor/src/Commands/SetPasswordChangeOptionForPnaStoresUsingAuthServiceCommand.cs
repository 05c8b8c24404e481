/*
 * Builds the "Set-DSPasswordChangeOptionForPnaStoresUsingAuthService" command, sending a site id
 * and virtual path with the allowUserPasswordChange flag.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    public class SetPasswordChangeOptionForPnaStoresUsingAuthServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Both the site id and the path come from authSiteDetails, so the target is identified
        /// only through it; the flag is sent whether true or false.
        /// </summary>
        public SetPasswordChangeOptionForPnaStoresUsingAuthServiceCommand(IISSiteDetails authSiteDetails, bool allowUserPasswordChange)
        {
            Parameters.Add("siteId", authSiteDetails.Id);
            Parameters.Add("authServiceVirtualPath", authSiteDetails.VirtualPath);
            Parameters.Add("allowUserPasswordChange", allowUserPasswordChange);
        }

        public string CommandText
        {
            get
            {
                return "Set-DSPasswordChangeOptionForPnaStoresUsingAuthService";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
