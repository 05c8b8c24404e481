/*
 * Fetches one account by ID through Get-DSGlobalAccount and turns the returned Account value into
 * an AccountDto with Utilities.ExtractAccount.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class GetAccountCommand : PowerShellCommandWithResultBase
    {
        public GetAccountCommand(string accountId)
        {
            CommandText = "Get-DSGlobalAccount";
            Parameters.Add("AccountId", accountId);
            // Account stays null until ExtractResult sets it from the cmdlet's result.
            Account = null;
        }

        public AccountDto Account { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            Account = result.GetValue("Account", Utilities.ExtractAccount);
        }
    }
}
