/*
 * Builds a no-result command that hands an entire AccountDto to Update-DSGlobalAccount as one
 * Account parameter rather than split into fields.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateAccountCommand : PowerShellCommandNoResultBase
    {
        public UpdateAccountCommand(AccountDto account)
        {
            CommandText = "Update-DSGlobalAccount";
            Parameters.Add("Account", account);
        }
    }
}
