/*
 * Builds a no-result command that hands a list of gateway objects to the
 * Add-DSGlobalExternalBeaconsFromGateways cmdlet in one parameter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddBeaconsFromGatewaysCommand : PowerShellCommandNoResultBase
    {
        public AddBeaconsFromGatewaysCommand(List<GatewayDTO> gateways)
        {
            CommandText = "Add-DSGlobalExternalBeaconsFromGateways";
            // The list goes as a single Gateways value, and any per-gateway handling is left to
            // the cmdlet.
            Parameters.Add("Gateways", gateways);
        }
    }
}
