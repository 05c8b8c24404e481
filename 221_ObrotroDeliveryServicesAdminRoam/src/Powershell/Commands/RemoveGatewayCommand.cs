/*
 * Builds a no-result command that deletes a gateway through Remove-DSGlobalGateway, identifying it
 * only by the DTO's ID; no other gateway fields are sent.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class RemoveGatewayCommand : PowerShellCommandNoResultBase
    {
        public RemoveGatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Remove-DSGlobalGateway";
            Parameters.Add("GatewayId", gateway.ID);
        }
    }
}
