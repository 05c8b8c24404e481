/*
 * Builds a no-result command that calls Set-DSGlobalAccountReceiverMerchandisingServerUpdates for
 * the account with the given ServiceRef. It passes the server URL unchanged as
 * MerchandisingServerUpdaterUrl.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetAccountReceiverMerchandisingServerUpdaterCommand : PowerShellCommandNoResultBase
    {
        public SetAccountReceiverMerchandisingServerUpdaterCommand(string serviceRef, string serverUrl)
        {
            CommandText = "Set-DSGlobalAccountReceiverMerchandisingServerUpdates";
            Parameters.Add("ServiceRef", serviceRef);
            Parameters.Add("MerchandisingServerUpdaterUrl", serverUrl);
        }
    }
}
