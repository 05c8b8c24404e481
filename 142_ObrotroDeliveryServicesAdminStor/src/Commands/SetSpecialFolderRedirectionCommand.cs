/*
 * Changes one client setting of a store through the "Set-DSClientSettings" command and ignores its
 * output.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SetSpecialFolderRedirectionCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetSpecialFolderRedirectionCommand(IISSiteDetails storeSiteDetails, bool isEnabled)
        {
            BuildParameters(storeSiteDetails, isEnabled);
        }

        /// <summary>
        /// Only SpecialFolderRedirectionAllowed is passed, so no other client setting is sent by
        /// this class; false is sent explicitly rather than omitted.
        /// </summary>
        private void BuildParameters(IISSiteDetails storeSiteDetails, bool isEnabled)
        {
            Parameters.Add("SiteId", storeSiteDetails.Id);
            Parameters.Add("VirtualPath", storeSiteDetails.VirtualPath);
            Parameters.Add("SpecialFolderRedirectionAllowed", isEnabled);
        }

        /// <summary>
        /// The command name is general; what changes is decided by the parameters built above.
        /// </summary>
        public string CommandText
        {
            get
            {
                return "Set-DSClientSettings";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
