/*
 * Lists accounts through Get-DSGlobalAccounts and converts each PSObject in the result's Accounts
 * values to an AccountDto with Utilities.ExtractAccount.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class GetAccountsCommand : PowerShellCommandWithResultBase
    {
        public GetAccountsCommand()
        {
            CommandText = "Get-DSGlobalAccounts";
            // Starts as an empty list, so reading Accounts before a result arrives yields no items
            // instead of null.
            Accounts = new List<AccountDto>();
        }

        public List<AccountDto> Accounts { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            // AddRange appends, so entries already in the list are kept.
            Accounts.AddRange(result.GetValues<PSObject>("Accounts").Select<PSObject, AccountDto>(Utilities.ExtractAccount));
        }
    }
}
