/*
 * Builds a Set-DSGlobalServiceOptimalGateways call that assigns a list of optimal gateways to the
 * service named by serviceRef. As with its no-result base class, nothing is read back.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.Generic;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    [Localizable(false)]
    public class SetGlobalServiceOptimalGatewaysCommand : PowerShellCommandNoResultBase
    {
        public SetGlobalServiceOptimalGatewaysCommand(string serviceRef, List<string> optimalGateways)
        {
            CommandText = "Set-DSGlobalServiceOptimalGateways";

            Parameters.Add("ServiceRef", serviceRef);
            Parameters.Add("OptimalGateways", optimalGateways);
        }
    }
}
