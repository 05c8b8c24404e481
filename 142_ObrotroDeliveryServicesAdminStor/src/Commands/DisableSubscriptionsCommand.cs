/*
 * Builds the "Disable-DSSubscriptions" command for one store, identified by its IIS site id and
 * virtual path, and ignores the command's output.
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
    public class DisableSubscriptionsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public DisableSubscriptionsCommand(IISSiteDetails storeSiteDetails)
        {
            BuildParameters(storeSiteDetails);
        }

        /// <summary>
        /// Called once from the constructor, so both keys are present as soon as the object exists;
        /// a null storeSiteDetails throws NullReferenceException here.
        /// </summary>
        private void BuildParameters(IISSiteDetails storeSiteDetails)
        {
            Parameters.Add("SiteId", storeSiteDetails.Id);
            Parameters.Add("VirtualPath", storeSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get
            {
                return "Disable-DSSubscriptions";
            }
        }

        /// <summary>
        /// Nothing from results is stored or checked.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
