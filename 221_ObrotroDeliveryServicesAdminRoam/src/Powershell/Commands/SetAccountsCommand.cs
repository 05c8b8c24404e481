/*
 * Builds a no-result command that sends a whole list of AccountDto objects to Set-DSGlobalAccounts
 * as one Accounts parameter, leaving per-account handling to the cmdlet.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountsCommand : PowerShellCommandNoResultBase
    {
        public SetAccountsCommand(List<AccountDto> accounts)
        {
            CommandText = "Set-DSGlobalAccounts";
            Parameters.Add("Accounts", accounts);
        }
    }
}
