/*
 * Builds a no-result command that calls Set-DSGlobalAccountNoReceiverUpdates for the account
 * identified by a ServiceRef, which is its only parameter.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountNoReceiverUpdatesCommand : PowerShellCommandNoResultBase
    {
        public SetAccountNoReceiverUpdatesCommand(string serviceRef)
        {
            CommandText = "Set-DSGlobalAccountNoReceiverUpdates";
            Parameters.Add("ServiceRef", serviceRef);
        }
    }
}
