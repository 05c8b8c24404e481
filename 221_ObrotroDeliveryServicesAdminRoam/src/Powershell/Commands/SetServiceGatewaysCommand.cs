/*
 * Builds a no-result command that assigns gateways to the service with the given ServiceRef via
 * Set-DSGlobalServiceGateways, passing the GatewayDTO list whole as Gateways.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetServiceGatewaysCommand : PowerShellCommandNoResultBase
    {
        public SetServiceGatewaysCommand(string serviceRef, IList<GatewayDTO> gateways)
        {
            CommandText = "Set-DSGlobalServiceGateways";
            Parameters.Add("ServiceRef", serviceRef);
            Parameters.Add("Gateways", gateways);
        }
    }
}
