/*
 * Builds a no-result command that passes a whole GatewayDTO to Update-DSGlobalGateway as one
 * Gateway parameter, whereas the add commands split it into fields.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateGatewayCommand : PowerShellCommandNoResultBase
    {
        public UpdateGatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Update-DSGlobalGateway";
            Parameters.Add("Gateway", gateway);
        }
    }
}
